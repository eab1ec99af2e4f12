/*
 * Row class for tblFlatMembers; FlatHolderID ties each member to one flat holder, and BloodGroup
 * is free text.
 */
namespace SocietyManagement.EN
{
    public partial class tblFlatMember
    {
        public int FlatMemberID { get; set; }
        public int FlatHolderID { get; set; }
        public string FlatMemberName { get; set; }
        public string eFlatMemberName { get; set; }
        public string BloodGroup { get; set; }
    }
}
