/*
 * Row class for viewBloodDonorLists: every tblBloodGroup field plus apartment, flat holder and
 * flat member names, each with its e-prefixed counterpart. BloodDonorID stays a long, and
 * LastBloodDonationDate stays nullable, as in tblBloodGroup.
 */
namespace SocietyManagement.EN
{
    using System;
    
    public partial class viewBloodDonorList
    {
        public long BloodDonorID { get; set; }
        public int SocietyID { get; set; }
        public int ApartmentID { get; set; }
        public int FlatHolderID { get; set; }
        public int FlatMemberID { get; set; }
        public string BloodDonorName { get; set; }
        public string BloodDonorMobile { get; set; }
        public string BloodGroup { get; set; }
        public string ApartmentName { get; set; }
        public string eApartmentName { get; set; }
        public string FlatHolderName { get; set; }
        public string eFlatHolderName { get; set; }
        public string FlatMemberName { get; set; }
        public string eFlatMemberName { get; set; }
        public Nullable<System.DateTime> LastBloodDonationDate { get; set; }
    }
}
