/*
 * Row class for tblPasswordResetRequests: a string RequestId for a UserId, with a required
 * Timestamp.
 */
namespace SocietyManagement.EN
{
    using System;
    
    public partial class tblPasswordResetRequest
    {
        public int Id { get; set; }
        public string RequestId { get; set; }
        public int UserId { get; set; }
        public System.DateTime Timestamp { get; set; }
    }
}
