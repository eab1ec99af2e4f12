/*
 * Row class for tblVehicleBrands: an int ID with two brand name strings.
 */
namespace SocietyManagement.EN
{
    public partial class tblVehicleBrand
    {
        public int VehicleBrandID { get; set; }
        public string VehicleBrand { get; set; }
        public string eVehicleBrand { get; set; }
    }
}
