/*
 * Inserts the rows tests read through the BL's EF context, one short-lived context per row, and
 * gives them unique names so tests can share one database.
 */
using System;
using SocietyManagement.EN;

namespace SocietyManagementApiTests
{
    /// <summary>
    /// Puts the rows that a test reads into the database behind the SQL Server stand-in, through the
    /// program's own EF context.
    /// </summary>
    static class Seed
    {
        public static string Unique(string prefix)
        {
            // Prefix plus the first 8 hex digits of a new GUID, e.g. "GJ" becomes "GJ3f2a9c1b".
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static T Add<T>(T entity) where T : class
        {
            using (var db = SocietyManagementApi.BL.SocietyDbEntities.Get())
            {
                // SaveChanges fills generated keys into the same instance that is returned.
                db.Set<T>().Add(entity);
                db.SaveChanges();
            }
            return entity;
        }

        public static tblUser User()
        {
            // The password "secret" is what the API and BL tests sign in with.
            return Add(new tblUser { UserName = Unique("user"), Password = "secret", Email = "user@mail.example", strMac = Unique("mac") });
        }

        public static tblApartment Apartment()
        {
            return Add(new tblApartment { ApartmentName = Unique("Apartment"), SocietyID = 1 });
        }

        public static tblFlatHolder FlatHolder(int apartmentID, string flatNo)
        {
            return Add(new tblFlatHolder { ApartmentID = apartmentID, FlatNo = flatNo, FlatHolderName = Unique("Holder"), MobileNo = Unique("98") });
        }
    }
}
