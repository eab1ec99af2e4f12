/*
 * Row class for viewSecurityGuardLists: all thirteen tblSecurityGuard properties plus SocietyID
 * and the two apartment names.
 */
namespace SocietyManagement.EN
{
    using System;
    
    public partial class viewSecurityGuardList
    {
        public int SecurityGuardID { get; set; }
        public int ApartmentID { get; set; }
        public string SecurityGuardName { get; set; }
        public string eSecurityGuardName { get; set; }
        public string MobileNo { get; set; }
        public string RefPersonName { get; set; }
        public string RefPersonMobile { get; set; }
        public string SecurityGuardAddress { get; set; }
        public string SecurityGuardWifeName { get; set; }
        public string eSecurityGuardWifeName { get; set; }
        public Nullable<System.DateTime> SecurityGuardJoinDate { get; set; }
        public Nullable<System.DateTime> SecurityGuardResignDate { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Unlike the int SocietyID in other classes this one is nullable, so code reading it must
        /// handle a missing value, for example with GetValueOrDefault or a HasValue check.
        /// </summary>
        public Nullable<int> SocietyID { get; set; }
        public string ApartmentName { get; set; }
        public string eApartmentName { get; set; }
    }
}
