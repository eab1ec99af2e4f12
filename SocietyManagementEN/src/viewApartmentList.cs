/*
 * Row class for viewApartmentLists combining apartment fields with a member name and two flat
 * numbers and mobiles; unlike tblApartment it carries no ContactPersonID fields.
 */
namespace SocietyManagement.EN
{
    public partial class viewApartmentList
    {
        public int SocietyID { get; set; }
        public int ApartmentID { get; set; }
        public string ApartmentName { get; set; }
        public string eApartmentName { get; set; }
        public string FlatMemberName { get; set; }
        public string eFlatMemberName { get; set; }
        public string FlatNo1 { get; set; }
        public string FlatNo2 { get; set; }
        public string MobileNo1 { get; set; }
        public string MobileNo2 { get; set; }
    }
}
