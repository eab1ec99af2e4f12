/*
 * Row class for tblErrorLogs: an int ID, four text fields and an optional ErrorDateTime.
 */
namespace SocietyManagement.EN
{
    using System;
    
    public partial class tblErrorLog
    {
        public int iErrorId { get; set; }
        public Nullable<System.DateTime> ErrorDateTime { get; set; }
        public string strFunction { get; set; }
        public string strError { get; set; }
        public string strInnerError { get; set; }
        public string strResponse { get; set; }
    }
}
