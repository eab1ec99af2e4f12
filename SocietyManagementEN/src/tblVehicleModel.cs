/*
 * Row class for tblVehicleModels: an ID, a model name and the VehcileBrandID it belongs to.
 */
namespace SocietyManagement.EN
{
    public partial class tblVehicleModel
    {
        public int VehicleModelID { get; set; }
        public string VehicleModel { get; set; }
        public int VehcileBrandID { get; set; }
    }
}
