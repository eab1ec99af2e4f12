/*
 * Row class for tblServiceProviders; SocietyID ties each provider to a society and ServiceTypeID
 * matches tblServiceType's ID.
 */
namespace SocietyManagement.EN
{
    public partial class tblServiceProvider
    {
        public int ServiceID { get; set; }
        public int SocietyID { get; set; }
        public int ServiceTypeID { get; set; }
        public string ProviderName { get; set; }
        public string ProviderContactName { get; set; }
        public string ProviderOfficeNo { get; set; }
        public string ProviderMobile { get; set; }
        /// <summary>
        /// Required bool with no unknown state; new objects start false.
        /// </summary>
        public bool IsEmergency { get; set; }
        public string ServiceDescription { get; set; }
        public string eServiceDescription { get; set; }
    }
}
