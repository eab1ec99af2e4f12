/*
 * Row class for tblSocieties; CityID and StateID are required ints with no matching set in
 * SocietyDbEntities, and Pin is text.
 */
namespace SocietyManagement.EN
{
    public partial class tblSociety
    {
        public int SocietyID { get; set; }
        public string SocietyName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public int CityID { get; set; }
        public int StateID { get; set; }
        public string Pin { get; set; }
    }
}
