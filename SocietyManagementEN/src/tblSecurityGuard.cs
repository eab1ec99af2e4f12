/*
 * Row class for tblSecurityGuards; ApartmentID ties each guard to one apartment, and reference
 * person and wife name details sit beside the guard's own.
 */
namespace SocietyManagement.EN
{
    using System;
    
    public partial class tblSecurityGuard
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
        /// <summary>
        /// Both dates are nullable; IsActive is a separate flag that nothing here keeps in step
        /// with the resign date.
        /// </summary>
        public Nullable<System.DateTime> SecurityGuardJoinDate { get; set; }
        public Nullable<System.DateTime> SecurityGuardResignDate { get; set; }
        public bool IsActive { get; set; }
    }
}
