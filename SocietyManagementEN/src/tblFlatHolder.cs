/*
 * Row class for tblFlatHolders; ApartmentID ties each holder to one apartment, and tenant name and
 * contact sit beside the holder's own details.
 */
namespace SocietyManagement.EN
{
    public partial class tblFlatHolder
    {
        public int FlatHolderID { get; set; }
        public int ApartmentID { get; set; }
        public string FlatNo { get; set; }
        public string FlatHolderName { get; set; }
        public string eFlatHolderName { get; set; }
        public string NativeAddress { get; set; }
        public string OfficeAddress { get; set; }
        /// <summary>
        /// NoOfMember and NoOfChild are plain ints, defaulting to 0 on a new object.
        /// </summary>
        public int NoOfMember { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public string TenantName { get; set; }
        public string eTenantName { get; set; }
        public string TenantContact { get; set; }
        public int NoOfChild { get; set; }
    }
}
