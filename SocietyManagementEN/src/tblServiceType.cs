/*
 * Row class for tblServiceTypes: an int ID with two description strings.
 */
namespace SocietyManagement.EN
{
    public partial class tblServiceType
    {
        public int ServiceTypeID { get; set; }
        public string ServiceTypeDescription { get; set; }
        public string eServiceTypeDescription { get; set; }
    }
}
