/*
 * Row class for tblBloodGroups, tying a donor to society, apartment, flat holder and flat member
 * IDs; BloodDonorID is a long and LastBloodDonationDate may be null.
 */
namespace SocietyManagement.EN
{
    using System;
    
    public partial class tblBloodGroup
    {
        public long BloodDonorID { get; set; }
        public int SocietyID { get; set; }
        public int ApartmentID { get; set; }
        public int FlatMemberID { get; set; }
        public string BloodDonorName { get; set; }
        public string BloodDonorMobile { get; set; }
        public string BloodGroup { get; set; }
        public int FlatHolderID { get; set; }
        public Nullable<System.DateTime> LastBloodDonationDate { get; set; }
    }
}
