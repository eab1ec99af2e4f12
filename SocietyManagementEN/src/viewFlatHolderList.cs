/*
 * Row class for viewFlatHolderLists with exactly the fourteen tblFlatHolder properties in a
 * different order; properties map to columns by name, so the order does not matter.
 */
namespace SocietyManagement.EN
{
    public partial class viewFlatHolderList
    {
        public int FlatHolderID { get; set; }
        public int ApartmentID { get; set; }
        public string FlatNo { get; set; }
        public string FlatHolderName { get; set; }
        public string eFlatHolderName { get; set; }
        public string NativeAddress { get; set; }
        public string OfficeAddress { get; set; }
        public int NoOfMember { get; set; }
        public int NoOfChild { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public string TenantName { get; set; }
        public string eTenantName { get; set; }
        public string TenantContact { get; set; }
    }
}
