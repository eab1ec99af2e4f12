/*
 * Row class for viewHospitalLists: all twelve tblHospital properties plus BranchDescription and
 * eBranchDescription, the two text fields of tblDoctorBranch, which shares DoctorBranchID with it.
 */
namespace SocietyManagement.EN
{
    public partial class viewHospitalList
    {
        public int HospitalID { get; set; }
        public int DoctorBranchID { get; set; }
        public string HospitalName { get; set; }
        public string eHospitalName { get; set; }
        public string DoctorName { get; set; }
        public string eDoctorName { get; set; }
        public string DoctorDegree { get; set; }
        public string HospitalAddress { get; set; }
        public string HospitalCity { get; set; }
        public string HospitalPIN { get; set; }
        public string HospitalPhone { get; set; }
        public string HospitalMobile { get; set; }
        public string BranchDescription { get; set; }
        public string eBranchDescription { get; set; }
    }
}
