/*
 * Row class for viewVehicleLists: every tblVehicle property together with flat holder, tenant,
 * society, apartment, brand and security guard fields in one row.
 */
namespace SocietyManagement.EN
{
    public partial class viewVehicleList
    {
        public int VehicleID { get; set; }
        public int FlatHolderID { get; set; }
        public int BrandID { get; set; }
        public int VehicleTypeID { get; set; }
        public string VehicleNo { get; set; }
        public string PassingYear { get; set; }
        public string FlatHolderName { get; set; }
        public string FlatNo { get; set; }
        public string eFlatHolderName { get; set; }
        public string MobileNo { get; set; }
        public string TenantName { get; set; }
        public string TenantContact { get; set; }
        public string SocietyName { get; set; }
        public string ApartmentName { get; set; }
        /// <summary>
        /// The two ContactPersonID ints come as IDs only, with no names attached.
        /// </summary>
        public int ContactPersonID1 { get; set; }
        public int ContactPersonID2 { get; set; }
        public string eApartmentName { get; set; }
        /// <summary>
        /// Brand names appear, but there is no VehicleModel field, although tblVehicleModels
        /// exists.
        /// </summary>
        public string VehicleBrand { get; set; }
        public string eVehicleBrand { get; set; }
        public int ApartmentID { get; set; }
        public string SecurityGuardName { get; set; }
        public string SecurityMobileNo { get; set; }
        public string VehicleContact { get; set; }
        public string VehicleDescription { get; set; }
        public string VehicleMobile { get; set; }
    }
}
