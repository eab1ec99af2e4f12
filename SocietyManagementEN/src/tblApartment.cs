/*
 * Row class for tblApartments in SocietyDbEntities, one property per same-named column; both
 * ContactPersonID ints are required.
 */
namespace SocietyManagement.EN
{
    public partial class tblApartment
    {
        public int ApartmentID { get; set; }
        public string ApartmentName { get; set; }
        public int SocietyID { get; set; }
        public int ContactPersonID1 { get; set; }
        public int ContactPersonID2 { get; set; }
        public string eApartmentName { get; set; }
    }
}
