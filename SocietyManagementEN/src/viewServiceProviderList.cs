/*
 * Row class for viewServiceProviderLists: all ten tblServiceProvider properties plus
 * ServiceTypeDescription and eServiceTypeDescription, the same-named text fields of
 * tblServiceType, which shares ServiceTypeID.
 */
namespace SocietyManagement.EN
{
    public partial class viewServiceProviderList
    {
        public int ServiceID { get; set; }
        public int SocietyID { get; set; }
        public int ServiceTypeID { get; set; }
        public string ProviderName { get; set; }
        public string ProviderContactName { get; set; }
        public string ProviderOfficeNo { get; set; }
        public string ProviderMobile { get; set; }
        public bool IsEmergency { get; set; }
        public string ServiceTypeDescription { get; set; }
        public string eServiceTypeDescription { get; set; }
        public string ServiceDescription { get; set; }
        public string eServiceDescription { get; set; }
    }
}
