/*
 * Row class for tblHospitals; DoctorBranchID matches the ID of tblDoctorBranch, whose descriptions
 * viewHospitalList carries alongside these same fields.
 */
namespace SocietyManagement.EN
{
    public partial class tblHospital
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
        /// <summary>
        /// Stored as a string, so leading zeros are kept.
        /// </summary>
        public string HospitalPIN { get; set; }
        public string HospitalPhone { get; set; }
        public string HospitalMobile { get; set; }
    }
}
