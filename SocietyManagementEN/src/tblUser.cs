/*
 * Row class for tblUsers; FlatHolderID links each user to a flat holder, and both an IsAdmin flag
 * and a RoleID are stored.
 */
namespace SocietyManagement.EN
{
    public partial class tblUser
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int FlatHolderID { get; set; }
        public bool IsAdmin { get; set; }
        public string Email { get; set; }
        public string strMac { get; set; }
        public int RoleID { get; set; }
    }
}
