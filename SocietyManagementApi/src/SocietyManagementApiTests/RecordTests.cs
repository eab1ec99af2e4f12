/*
 * Runs each BL class through Add, Update, Delete and GetData by reflection, comparing entities by
 * their SocietyDbEntities.ToJson text. It then checks the failure paths: a write to an absent ID,
 * an unreachable EF connection string and a row the database refuses. Failed writes must return
 * false, set ErrorMessage and leave a row in tblErrorLogs, which LastError reads back by function
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SocietyManagement.EN;
using SocietyManagementApi.BL;
using Xunit;
using SocietyDbEntities = SocietyManagementApi.BL.SocietyDbEntities;

namespace SocietyManagementApiTests
{
    /// <summary>
    /// The BL classes' Add, Update, Delete and GetData, and what a failed write leaves behind.
    /// </summary>
    public class RecordTests
    {
        // Each BL class with a new record for it and a text column to change.
        public static IEnumerable<object[]> Records()
        {
            yield return new object[] { new Apartment(), new tblApartment { ApartmentName = "Rose", SocietyID = 1 }, "ApartmentName" };
            yield return new object[] { new BloodGroup(), new tblBloodGroup { BloodDonorName = "Ravi", BloodGroup = "A+" }, "BloodDonorName" };
            yield return new object[] { new DoctorBranch(), new tblDoctorBranch { BranchDescription = "ENT" }, "BranchDescription" };
            yield return new object[] { new FlatHolder(), new tblFlatHolder { FlatNo = "F-1", FlatHolderName = "Mehta" }, "FlatHolderName" };
            yield return new object[] { new Hospitals(), new tblHospital { HospitalName = "City" }, "HospitalName" };
            yield return new object[] { new SecurityGuard(), new tblSecurityGuard { SecurityGuardName = "Ram", IsActive = true, SecurityGuardJoinDate = new DateTime(2024, 5, 1) }, "SecurityGuardName" };
            yield return new object[] { new ServiceProvider(), new tblServiceProvider { SocietyID = 1, ProviderName = "Fixit", IsEmergency = true }, "ProviderName" };
            yield return new object[] { new ServiceType(), new tblServiceType { ServiceTypeDescription = "Electrician" }, "ServiceTypeDescription" };
            yield return new object[] { new User(), new tblUser { UserName = "admin", Password = "pw", IsAdmin = true }, "Email" };
            yield return new object[] { new Vehicle(), new tblVehicle { VehicleNo = "GJ-1", PassingYear = "2021" }, "VehicleDescription" };
        }

        /// <summary>
        /// Calls the method named verb plus the BL class name, e.g. "Add" on Apartment calls
        /// AddApartment(record), and casts the result to bool. If no such method exists, GetMethod
        /// returns null and Invoke throws.
        /// </summary>
        static bool Call(object bl, string verb, object record)
        {
            return (bool)bl.GetType().GetMethod(verb + bl.GetType().Name).Invoke(bl, new[] { record });
        }

        /// <summary>
        /// Uses the first property reflection returns as the key. It names the GetData(int)
        /// overload explicitly, since other overloads such as User's GetData(name, password) would
        /// make a lookup by name alone ambiguous.
        /// </summary>
        static object GetData(object bl, object record)
        {
            var id = Convert.ToInt32(record.GetType().GetProperties()[0].GetValue(record));
            return bl.GetType().GetMethod("GetData", new[] { typeof(int) }).Invoke(bl, new object[] { id });
        }

        [Theory]
        [MemberData(nameof(Records))]
        public void Add_update_delete_and_GetData_keep_the_record(object bl, object record, string column)
        {
            var text = record.GetType().GetProperty(column);
            Assert.True(Call(bl, "Add", record));
            // Add must fill in the generated key; reading it as Int64 lets keys of any integer
            // type compare with 0L.
            Assert.NotEqual(0L, Convert.ToInt64(record.GetType().GetProperties()[0].GetValue(record)));
            // The stored row's JSON must equal the record's, so every column survives the round
            // trip.
            Assert.Equal(SocietyDbEntities.ToJson(record), SocietyDbEntities.ToJson(GetData(bl, record)));

            text.SetValue(record, "changed");
            Assert.True(Call(bl, "Update", record));
            Assert.Equal("changed", text.GetValue(GetData(bl, record)));

            Assert.True(Call(bl, "Delete", record));
            // After Delete, GetData returns null rather than throwing.
            Assert.Null(GetData(bl, record));
        }

        /// <summary>
        /// Newest log row for a function, chosen by the highest iErrorId; null if none was written.
        /// </summary>
        static tblErrorLog LastError(string function)
        {
            using (var db = SocietyDbEntities.Get())
            {
                return db.tblErrorLogs.Where(p => p.strFunction == function).OrderByDescending(p => p.iErrorId).FirstOrDefault();
            }
        }

        [Theory]
        [InlineData("Update")]
        [InlineData("Delete")]
        public void A_write_to_an_id_that_no_row_has_fails_and_is_logged(string verb)
        {
            var bl = new Apartment();
            // int.MaxValue is taken as an ID that no row has, so Update and Delete find nothing to
            // change.
            var missing = new tblApartment { ApartmentID = int.MaxValue, ApartmentName = Seed.Unique("Missing") };

            Assert.False(Call(bl, verb, missing));
            Assert.NotEqual("", bl.ErrorMessage);
            // The logged function name is the BL class and method, e.g.
            // "Apartment.UpdateApartment", and strResponse holds the record as JSON.
            var logged = LastError("Apartment." + verb + "Apartment");
            Assert.Equal(SocietyDbEntities.ToJson(missing), logged.strResponse);
            Assert.NotNull(logged.ErrorDateTime);
        }

        [Fact]
        public void A_context_reaches_the_database_that_its_connection_string_names()
        {
            var saved = SocietyDbEntities.strEntitiesConnectionString;
            // Port 1433 becomes port 1 with a 2-second timeout, so opening the context fails
            // quickly. The EF string is static, hence the restore in finally.
            SocietyDbEntities.strEntitiesConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SocMgmtEFConnString"].ConnectionString.Replace("127.0.0.1,1433", "127.0.0.1,1").Replace("Password=society", "Password=society;Connect Timeout=2");
            try
            {
                // The connection failure must surface as an exception from GetData, not as a null
                // result.
                Assert.ThrowsAny<Exception>(() => new Apartment().GetData(1));
            }
            finally
            {
                SocietyDbEntities.strEntitiesConnectionString = saved;
            }
        }

        [Fact]
        public void A_refused_row_is_rolled_back_and_logged()
        {
            var bl = new SecurityGuard();
            var name = Seed.Unique("Guard");
            // DateTime.MinValue as the join date is the value this test relies on the database to
            // refuse.
            var guard = new tblSecurityGuard { SecurityGuardName = name, SecurityGuardJoinDate = DateTime.MinValue };

            Assert.False(bl.AddSecurityGuard(guard));
            Assert.NotEqual("", bl.ErrorMessage);
            // The name missing from the list shows the failed insert left no row behind.
            Assert.DoesNotContain(name, bl.GetSecurityGuardList().Select(p => p.SecurityGuardName));
            Assert.Contains(name, LastError("SecurityGuard.AddSecurityGuard").strResponse);
        }

        [Fact]
        public void A_user_is_found_by_mac_and_by_name_and_password()
        {
            var user = Seed.User();
            var bl = new User();

            Assert.Equal(user.UserID, bl.GetUserByMAC(user.strMac).UserID);
            // Seed.User stores the password "secret", so only that password finds the user.
            Assert.Equal(user.UserID, bl.GetData(user.UserName, "secret").UserID);
            Assert.Null(bl.GetData(user.UserName, "wrong"));
        }
    }
}
