/*
 * Row class for tblVehicles; FlatHolderID and BrandID link to other rows, VehicleTypeID has no
 * matching set here, and PassingYear is text.
 */
namespace SocietyManagement.EN
{
    public partial class tblVehicle
    {
        public int VehicleID { get; set; }
        public int FlatHolderID { get; set; }
        public int BrandID { get; set; }
        public int VehicleTypeID { get; set; }
        public string VehicleNo { get; set; }
        public string PassingYear { get; set; }
        public string VehicleMobile { get; set; }
        public string VehicleContact { get; set; }
        public string VehicleDescription { get; set; }
    }
}
