/*
 * Row class for tblDoctorBranches: an int ID with two description strings.
 */
namespace SocietyManagement.EN
{
    public partial class tblDoctorBranch
    {
        public int DoctorBranchID { get; set; }
        public string BranchDescription { get; set; }
        public string eBranchDescription { get; set; }
    }
}
