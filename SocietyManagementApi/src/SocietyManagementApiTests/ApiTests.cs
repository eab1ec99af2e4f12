/*
 * Drives the Web API the way the phone app calls it. CreateClient registers WebApiConfig on an
 * in-memory HttpServer. Request adds Basic credentials plus the strToken and strDeviceID headers,
 * and Send checks the status code. Decrypted unwraps the JSON string and decrypts it with the
 * value Ext.GetNewDeviceID gives for the device ID. Listing tests seed rows with unique names,
 * then assert both what comes back and what is filtered out. Only the Error.txt test leaves the
 * process, sending to a running host instead.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Web.Http;
using Newtonsoft.Json;
using SocietyManagement.EN;
using SocietyManagementApi;
using Xunit;

namespace SocietyManagementApiTests
{
    /// <summary>
    /// The endpoints as the phone app calls them, through WebApiConfig.Register with the real filter,
    /// BL, EF and the SQL Server stand-in; Error.txt through the running host.
    /// </summary>
    public class ApiTests
    {
        /// <summary>
        /// Sent twice: as the strToken header and as the first segment after the endpoint name in
        /// Path.
        /// </summary>
        const string Token = "YOUR_API_TOKEN";
        const string DeviceID = "35824005111111";
        /// <summary>
        /// Seeded once, when the class is first used, with the password "secret". That matches
        /// Request's default password, so a plain Request signs in as this user.
        /// </summary>
        static readonly tblUser User = Seed.User();
        /// <summary>
        /// Shared by every test. Requests go straight into the Web API pipeline in this process, so
        /// no port is opened and the host name in BaseAddress is never resolved.
        /// </summary>
        static readonly HttpClient Client = CreateClient();

        static HttpClient CreateClient()
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            return new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/") };
        }

        /// <summary>
        /// Builds a GET whose Authorization header is Basic with the base64 of the UTF-8 text
        /// "UserName:password", e.g. a seeded user with the default password gives the base64 of
        /// "&lt;name&gt;:secret". Setting a flag to false leaves that one header out, so the filter
        /// tests can probe each check alone.
        /// </summary>
        static HttpRequestMessage Request(string path, string password = "secret", bool auth = true, bool token = true, bool device = true, tblUser user = null, string deviceID = DeviceID)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            if (auth)
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes((user ?? User).UserName + ":" + password)));
            if (token)
                request.Headers.Add("strToken", Token);
            if (device)
                request.Headers.Add("strDeviceID", deviceID);
            return request;
        }

        static string Send(HttpRequestMessage request, HttpStatusCode expected = HttpStatusCode.OK)
        {
            // Blocks on Result. The body is read before the assertion so that a failure message
            // shows what the server answered.
            var response = Client.SendAsync(request).Result;
            var body = response.Content.ReadAsStringAsync().Result;
            Assert.True(expected == response.StatusCode, response.StatusCode + ": " + body);
            return body;
        }

        // The phone app decrypts the answer with its own device ID.
        static T Decrypted<T>(string path)
        {
            var body = Send(Request(path));
            // An answer serialized as a JSON string arrives in quotes, so it is unwrapped first;
            // an unquoted body is decrypted as it stands.
            if (body.StartsWith("\""))
                body = JsonConvert.DeserializeObject<string>(body);
            // The ciphertext is decrypted with the value Ext.GetNewDeviceID returns for the same
            // device ID the request sent, then parsed as T.
            return JsonConvert.DeserializeObject<T>(clsCryptoHelper.Decrypt(body, Ext.GetNewDeviceID(DeviceID)));
        }

        /// <summary>
        /// Builds endpoint/{Token}/{DeviceID}[/argument], e.g. Path("GetFlatHolderList", 5) ends in
        /// "/5". With no argument there is no trailing slash.
        /// </summary>
        static string Path(string endpoint, object argument = null)
        {
            return endpoint + "/" + Token + "/" + DeviceID + (argument == null ? "" : "/" + argument);
        }

        [Fact]
        public void Login_answers_the_signed_in_user_encrypted_with_the_device_id()
        {
            // Login takes no path segments; the user comes from the Basic header alone.
            var user = Decrypted<tblUser>("Login");
            Assert.Equal(User.UserID, user.UserID);
            Assert.Equal(User.UserName, user.UserName);
        }

        [Fact]
        public void Login_answers_two_users_signing_in_at_once_each_with_their_own_record()
        {
            var users = new[] { User, Seed.User() };
            // Sends 200 Login requests, with up to 16 in flight, alternating the two users by i %
            // 2. It counts answers that decrypt to the other user's record or do not decrypt at
            // all, so a mix-up between concurrent sign-ins shows as a nonzero count.
            var wrong = Enumerable.Range(0, 200).AsParallel().WithDegreeOfParallelism(16).Count(i =>
            {
                // Each user also gets its own device ID, e.g. i = 3 sends DeviceID + "1" with
                // users[1], so the answer and the decryption key must both belong to this request.
                var device = DeviceID + i % 2;
                var body = JsonConvert.DeserializeObject<string>(Send(Request("Login", user: users[i % 2], deviceID: device)));
                try
                {
                    return JsonConvert.DeserializeObject<tblUser>(clsCryptoHelper.Decrypt(body, Ext.GetNewDeviceID(device))).UserID != users[i % 2].UserID;
                }
                catch (Exception)
                {
                    // A decryption or parse failure counts as a wrong answer instead of escaping
                    // from the parallel query.
                    return true;
                }
            });
            Assert.Equal(0, wrong);
        }

        /// <summary>
        /// Each row leaves out or spoils exactly one credential. It expects 401 with the filter's
        /// message in the message property of a JSON object.
        /// </summary>
        [Theory]
        [InlineData(false, true, true, "secret", "Error: Unauthorized Api access.")]
        [InlineData(true, false, true, "secret", "Error: Token not exist")]
        [InlineData(true, true, false, "secret", "Error: Invalid Devlice ID")]
        [InlineData(true, true, true, "wrong", "Error: Invalid User name or password.")]
        public void Filter_refuses_a_request_without_credentials(bool auth, bool token, bool device, string password, string message)
        {
            var body = Send(Request("Login", password, auth, token, device), HttpStatusCode.Unauthorized);
            Assert.Equal(message, JsonConvert.DeserializeAnonymousType(body, new { message = "" }).message);
        }

        [Fact]
        public void Filter_refuses_a_wrong_token()
        {
            // The token header is left out and then added back with a wrong value. This reaches
            // the value check rather than the missing-header check, which answers with a different
            // message.
            var request = Request("Login", token: false);
            request.Headers.Add("strToken", "not-the-token");
            var body = Send(request, HttpStatusCode.Unauthorized);
            Assert.Contains("Error: Unauthorized api access...", body);
        }

        [Fact]
        public void Filter_reports_a_database_that_is_not_reachable()
        {
            // A process-wide setting read through ConfigurationManager; changing it affects every
            // request until the finally block runs.
            var setting = ConfigurationManager.ConnectionStrings["SocMgmtConnString"];
            // Connection string settings loaded from configuration are read-only and their setter
            // refuses changes, so the non-public readOnly flag on ConfigurationElement is cleared
            // first.
            var readOnly = typeof(ConfigurationElement).GetField("readOnly", BindingFlags.NonPublic | BindingFlags.Instance);
            var saved = setting.ConnectionString;
            readOnly.SetValue(setting, false);
            // Port 1 on loopback with a 2-second timeout makes the connection fail quickly instead
            // of holding up the test.
            setting.ConnectionString = "Data Source=127.0.0.1,1;Initial Catalog=SocietyDb;User ID=society;Password=society;Connect Timeout=2";
            try
            {
                var body = Send(Request("Login"), HttpStatusCode.Unauthorized);
                Assert.Contains("Error: Database connectivity issue. Contact System Administrator.", body);
            }
            finally
            {
                setting.ConnectionString = saved;
                // The BL's static strConnectionString is reset as well, so later tests in the
                // process do not keep the unreachable address, whatever the request stored there.
                SocietyManagementApi.BL.SocietyDbEntities.strConnectionString = saved;
            }
        }

        [Fact]
        public void GetApartmentList_lists_apartments_with_their_two_contact_persons()
        {
            // Two flat holders of one fresh apartment become its contact persons. UpdateApartment
            // must report success before the listing is read.
            var apartment = Seed.Apartment();
            var first = Seed.FlatHolder(apartment.ApartmentID, "A-1");
            var second = Seed.FlatHolder(apartment.ApartmentID, "A-2");
            apartment.ContactPersonID1 = first.FlatHolderID;
            apartment.ContactPersonID2 = second.FlatHolderID;
            Assert.True(new SocietyManagementApi.BL.Apartment().UpdateApartment(apartment));

            // Other tests add apartments too, so the row is picked by this apartment's ID; Single
            // also fails if the apartment appears twice.
            var row = Decrypted<List<viewApartmentList>>(Path("GetApartmentList", User.UserID)).Single(p => p.ApartmentID == apartment.ApartmentID);
            // Each contact's flat number and mobile number must come back in the slots matching
            // ContactPersonID1 and ContactPersonID2.
            Assert.Equal(new[] { "A-1", first.MobileNo, "A-2", second.MobileNo }, new[] { row.FlatNo1, row.MobileNo1, row.FlatNo2, row.MobileNo2 });
        }

        [Fact]
        public void GetFlatHolderList_lists_one_apartments_flat_holders_by_flat_number()
        {
            var apartment = Seed.Apartment();
            // Inserted as B-2 then B-1, so the expected order B-1, B-2 can only come from sorting
            // by flat number. B-0 sits in another apartment and must be left out.
            Seed.FlatHolder(apartment.ApartmentID, "B-2");
            Seed.FlatHolder(apartment.ApartmentID, "B-1");
            Seed.FlatHolder(Seed.Apartment().ApartmentID, "B-0");

            var rows = Decrypted<List<viewFlatHolderList>>(Path("GetFlatHolderList", apartment.ApartmentID));
            Assert.Equal(new[] { "B-1", "B-2" }, rows.Select(p => p.FlatNo));
        }

        /// <summary>
        /// Seeds a vehicle row for a flat holder and returns it with its generated ID.
        /// </summary>
        static tblVehicle Vehicle(int flatHolderID, string number)
        {
            return Seed.Add(new tblVehicle { FlatHolderID = flatHolderID, VehicleNo = number, PassingYear = "2020" });
        }

        [Fact]
        public void GetVehicleList_lists_one_apartments_vehicles()
        {
            var apartment = Seed.Apartment();
            var holder = Seed.FlatHolder(apartment.ApartmentID, "C-1");
            var vehicle = Vehicle(holder.FlatHolderID, Seed.Unique("GJ"));
            // A vehicle in a second apartment; the Single below fails if the listing lets it
            // through.
            Vehicle(Seed.FlatHolder(Seed.Apartment().ApartmentID, "C-2").FlatHolderID, Seed.Unique("GJ"));

            var row = Decrypted<List<viewVehicleList>>(Path("GetVehicleList", apartment.ApartmentID)).Single();
            Assert.Equal(new[] { vehicle.VehicleNo, holder.FlatHolderName, apartment.ApartmentName }, new[] { row.VehicleNo, row.FlatHolderName, row.ApartmentName });
        }

        [Fact]
        public void FindVehicleDetail_finds_vehicles_whose_number_contains_the_text()
        {
            var holder = Seed.FlatHolder(Seed.Apartment().ApartmentID, "D-1");
            var number = Seed.Unique("MH");
            Vehicle(holder.FlatHolderID, number + "-77");
            Vehicle(holder.FlatHolderID, Seed.Unique("MH"));

            // With number e.g. "MH1a2b3c4d", the search text is "1a2b3c4d". The first vehicle
            // ("MH1a2b3c4d-77") contains it, while the second has its own random suffix.
            var rows = Decrypted<List<viewVehicleList>>(Path("FindVehicleDetail", number.Substring(2)));
            Assert.Equal(new[] { number + "-77" }, rows.Select(p => p.VehicleNo));
        }

        [Fact]
        public void GetServiceTypeList_lists_service_types_by_description()
        {
            // "zz…" is inserted before "aa…", so passing needs sorting by description, not
            // insertion order. A missing earlier ID gives index -1 and fails the first check.
            var later = Seed.Add(new tblServiceType { ServiceTypeDescription = Seed.Unique("zz") });
            var earlier = Seed.Add(new tblServiceType { ServiceTypeDescription = Seed.Unique("aa") });

            var ids = Decrypted<List<tblServiceType>>(Path("GetServiceTypeList")).Select(p => p.ServiceTypeID).ToList();
            Assert.True(ids.IndexOf(earlier.ServiceTypeID) >= 0 && ids.IndexOf(earlier.ServiceTypeID) < ids.IndexOf(later.ServiceTypeID));
        }

        [Fact]
        public void GetServiceProviderList_lists_society_ones_providers_of_a_type()
        {
            var type = Seed.Add(new tblServiceType { ServiceTypeDescription = Seed.Unique("Plumber") });
            // Two providers of the same new type, in societies 1 and 2; the Single below holds
            // only if the society 2 provider is left out.
            var provider = Seed.Add(new tblServiceProvider { SocietyID = 1, ServiceTypeID = type.ServiceTypeID, ProviderName = Seed.Unique("P") });
            Seed.Add(new tblServiceProvider { SocietyID = 2, ServiceTypeID = type.ServiceTypeID, ProviderName = Seed.Unique("P") });

            var row = Decrypted<List<viewServiceProviderList>>(Path("GetServiceProviderList", type.ServiceTypeID)).Single();
            Assert.Equal(new[] { provider.ProviderName, type.ServiceTypeDescription }, new[] { row.ProviderName, row.ServiceTypeDescription });
        }

        [Fact]
        public void GetDoctorBranchList_lists_branches_by_description()
        {
            var later = Seed.Add(new tblDoctorBranch { BranchDescription = Seed.Unique("zz") });
            var earlier = Seed.Add(new tblDoctorBranch { BranchDescription = Seed.Unique("aa") });

            var ids = Decrypted<List<tblDoctorBranch>>(Path("GetDoctorBranchList")).Select(p => p.DoctorBranchID).ToList();
            Assert.True(ids.IndexOf(earlier.DoctorBranchID) >= 0 && ids.IndexOf(earlier.DoctorBranchID) < ids.IndexOf(later.DoctorBranchID));
        }

        [Fact]
        public void GetHospitalList_lists_the_hospitals_of_a_branch()
        {
            var branch = Seed.Add(new tblDoctorBranch { BranchDescription = Seed.Unique("Dentist") });
            var hospital = Seed.Add(new tblHospital { DoctorBranchID = branch.DoctorBranchID, HospitalName = Seed.Unique("H") });
            // A hospital under another, newly added branch, which the branch filter must exclude.
            Seed.Add(new tblHospital { DoctorBranchID = Seed.Add(new tblDoctorBranch()).DoctorBranchID, HospitalName = Seed.Unique("H") });

            var row = Decrypted<List<viewHospitalList>>(Path("GetHospitalList", branch.DoctorBranchID)).Single();
            Assert.Equal(new[] { hospital.HospitalName, branch.BranchDescription }, new[] { row.HospitalName, row.BranchDescription });
        }

        [Fact]
        public void GetBloodDonorList_lists_the_donors_of_a_blood_group_given_in_base64()
        {
            var holder = Seed.FlatHolder(Seed.Apartment().ApartmentID, "E-1");
            var donor = Seed.Add(new tblBloodGroup { ApartmentID = holder.ApartmentID, FlatHolderID = holder.FlatHolderID, BloodDonorName = Seed.Unique("Donor"), BloodGroup = "O+" });
            Seed.Add(new tblBloodGroup { ApartmentID = holder.ApartmentID, FlatHolderID = holder.FlatHolderID, BloodDonorName = Seed.Unique("Donor"), BloodGroup = "B-" });

            // The blood group is sent as the base64 text "Tys=" in the path. Every returned row
            // must be O+, so the B- donor seeded here must not appear, and the O+ donor must carry
            // its flat holder's name.
            var rows = Decrypted<List<viewBloodDonorList>>(Path("GetBloodDonorList", "Tys="));
            Assert.All(rows, p => Assert.Equal("O+", p.BloodGroup));
            Assert.Equal(holder.FlatHolderName, rows.Single(p => p.BloodDonorID == donor.BloodDonorID).FlatHolderName);
        }

        [Fact]
        public void GetSecurityGuardList_lists_the_guards_with_their_apartment()
        {
            var apartment = Seed.Apartment();
            var guard = Seed.Add(new tblSecurityGuard { ApartmentID = apartment.ApartmentID, SecurityGuardName = Seed.Unique("Guard"), IsActive = true });

            // Picked by ID because other guards may exist. The apartment name must match the
            // apartment the guard was seeded with.
            var row = Decrypted<List<viewSecurityGuardList>>(Path("GetSecurityGuardList", User.UserID)).Single(p => p.SecurityGuardID == guard.SecurityGuardID);
            Assert.Equal(new[] { guard.SecurityGuardName, apartment.ApartmentName }, new[] { row.SecurityGuardName, row.ApartmentName });
        }

        [Fact]
        public void An_exception_in_a_controller_is_written_to_Error_txt_in_the_sites_root()
        {
            // SITE_DIR and API_URL come from the environment, because the log file is written by
            // the hosted site. The old file is deleted so the check sees only this run's entry.
            var file = System.IO.Path.Combine(Environment.GetEnvironmentVariable("SITE_DIR"), "Error.txt");
            File.Delete(file);
            // A path segment that is not base64 makes the call fail, and the check on Error.txt
            // expects a System.FormatException there.
            var request = Request(Path("GetBloodDonorList", "not-base64"));
            // Path gives a relative URI. Prefixing API_URL makes it absolute for the running host
            // and keeps the headers Request added.
            request.RequestUri = new Uri(Environment.GetEnvironmentVariable("API_URL") + "/" + request.RequestUri);
            using (var host = new HttpClient())
            {
                var response = host.SendAsync(request).Result;
                // The body is compared as plain text "Error: Unknown", without JSON parsing.
                Assert.Equal("Error: Unknown", response.Content.ReadAsStringAsync().Result);
            }
            Assert.Contains("System.FormatException", File.ReadAllText(file));
        }
    }
}
