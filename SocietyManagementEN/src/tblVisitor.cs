/*
 * Row class for tblVisitors; each row records society, apartment and flat holder IDs together with
 * the visitor's name, mobile, address and reason.
 */
namespace SocietyManagement.EN
{
    public partial class tblVisitor
    {
        public int VisitorID { get; set; }
        public int SocietyID { get; set; }
        public int ApartmentID { get; set; }
        public int FlatHolderID { get; set; }
        public string VisitorName { get; set; }
        public string VisitorMobile { get; set; }
        public string VisitorAddress { get; set; }
        public string VisitReason { get; set; }
    }
}
