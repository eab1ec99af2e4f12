/*
 * Holds the shared helpers used by the filter and the controllers. PubVar keeps the authenticated
 * user on a per-thread basis and holds the token check. Ext provides the shared filter response
 * object, device-key derivation, JSON and base64 helpers, error-file logging, connection-string
 * setup, a text/plain response builder and a database ping. SetConnectionString must be called
 * before CheckServerAvailability, because the ping reads the static connection string that the
 * setup assigns.
 */
namespace SocietyManagementApi
{
    using Newtonsoft.Json.Linq;
    using SocietyManagementApi.Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.Dynamic;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.ServiceModel.Channels;
    using System.Text;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.Http;
    using System.Web.Script.Serialization;

    /// <summary>
    /// With [ThreadStatic], the inline initializers "" and 0 run only once, inside the static
    /// constructor. Other threads therefore start with DeviceID null and UserID 0, not the values
    /// written in the declarations.
    /// </summary>
    public static class PubVar
    {
        [ThreadStatic]
        public static SocietyManagement.EN.tblUser curUser;
        public static bool ValidateToken(string strToken)
        {
            // This is an exact, case-sensitive comparison with a fixed constant; a null token
            // returns false.
            return (strToken == "YOUR_API_TOKEN");
        }
        [ThreadStatic]
        public static string DeviceID = "";
        [ThreadStatic]
        public static int UserID = 0;
    }

    public static class Ext
    {
        /// <summary>
        /// A single instance serves all requests, and the filter overwrites its two fields before
        /// serializing it into each 401.
        /// </summary>
        public static SocServiceResponse oResp = new SocServiceResponse();
        /// <summary>
        /// This object guards the appends to Error.txt within this process.
        /// </summary>
        private static readonly object objErrorLogLock = new object();
        
        /// <summary>
        /// This function creates device id of 15 characters for encryption and decryption
        /// </summary>
        /// <param name="strDeviceID">Device ID</param>
        /// <returns>15-character Device ID</returns>
        public static string GetNewDeviceID(string strDeviceID)
        {
            // Example: "AB:CD" becomes "ABCD" and then "ABCD00000000000" (15 characters). An ID
            // longer than 15 characters after colons are removed is not shortened here. A null ID
            // throws NullReferenceException.
            strDeviceID = strDeviceID.Replace(":", "");
            strDeviceID = strDeviceID.PadRight(15, '0');
            return strDeviceID;
        }

        [EditorBrowsable(EditorBrowsableState.Always)]
        public static string ToJSON(this object obj)
        {
            // This uses JavaScriptSerializer with its default settings.
            var jss = new JavaScriptSerializer();
            var json = jss.Serialize(obj);
            return json;
        }

        [EditorBrowsable(EditorBrowsableState.Always)]
        public static string ToJSON(this string InputString, bool isError = false)
        {
            // Because this string overload is more specific, "OK".ToJSON() binds here and gives
            // {"Response":"OK"}, or {"Error":"OK"} when isError is true. The dictionary on the
            // return line falls back to the object overload.
            Dictionary<string, string> objResponse = new Dictionary<string, string>();
            if (isError)
                objResponse.Add("Error", InputString);
            else
                objResponse.Add("Response", InputString);
            return objResponse.ToJSON();
        }
        public static object ConvertToObjectWithoutPropertiesWithNullValues<T>(this T objectToTransform)
        {

            // A null argument throws at GetType. Properties are read through reflection on the
            // runtime type, not on T.
            Type t = objectToTransform.GetType();
            IDictionary<string, object> eo = new ExpandoObject();
            foreach (PropertyInfo prop in t.GetProperties())
            {
                object val = prop.GetValue(objectToTransform);
                // This drops nulls and strings that are empty or only whitespace, but keeps value
                // types, so 0 and false survive. Example: Name="" and Age=0 give an object with
                // just Age.
                bool isNonEmptyString = !(val is string) || !string.IsNullOrWhiteSpace(val.ToString());
                if (isNonEmptyString && val != null)
                {
                    eo.Add(prop.Name, val);
                }
            }
            return eo;

        }
        /// <summary>
        /// This funtion returns client ip address
        /// </summary>
        /// <param name="api">ApiController Request Object</param>
        /// <returns>string - Client IP Address</returns>
        public static string GetClientIP(ApiController api)
        {
            HttpRequestMessage request = api.Request;
            // Sources are tried in order: the ASP.NET context stored by web hosting, then the WCF
            // remote endpoint used by self-hosting, then HttpContext.Current. It returns null when
            // none of them is available.
            if (request.Properties.ContainsKey("MS_HttpContext"))
            {
                return ((HttpContextWrapper)request.Properties["MS_HttpContext"]).Request.UserHostAddress;
            }
            else if (request.Properties.ContainsKey(RemoteEndpointMessageProperty.Name))
            {
                RemoteEndpointMessageProperty prop = (RemoteEndpointMessageProperty)request.Properties[RemoteEndpointMessageProperty.Name];
                return prop.Address;
            }
            else if (HttpContext.Current != null)
            {
                return HttpContext.Current.Request.UserHostAddress;
            }
            return null;
        }

        /// <summary>
        /// convert string into base 64 format
        /// </summary>
        /// <param name="toEncode">string to convert</param>
        /// <returns>base64 string</returns>
        public static string ToBase64(this string toEncode)
        {
            var bytes = Encoding.UTF8.GetBytes(toEncode);
            var encoded = Convert.ToBase64String(bytes);
            return encoded;
        }

        /// <summary>
        /// Convert base64 string back to string
        /// </summary>
        /// <param name="encodedData">base64 encoded string</param>
        /// <returns>string from base64</returns>
        public static string DecodeFrom64(this string encodedData)
        {
            // Invalid base64 throws FormatException, and the decoded bytes are read as UTF-8.
            var encodedDataAsBytes = Convert.FromBase64String(encodedData);
            var returnValue = Encoding.UTF8.GetString(encodedDataAsBytes);
            return returnValue;
        }


        /// <summary>
        /// Error file code
        /// </summary>
        /// <param name="ex">Exception instance</param>
        public static void WriteErrorLog(Exception ex)
        {
            // MapPath points at Error.txt in the application root. The StreamWriter is opened in
            // append mode, so the file keeps growing across calls.
            var path = HostingEnvironment.MapPath("~/Error.txt");
            lock (objErrorLogLock)
            using (StreamWriter writer = new StreamWriter(path, true))
            {
                writer.WriteLine("-----------------------------------------------------------------------------");
                writer.WriteLine("Date : " + DateTime.Now.ToString());
                writer.WriteLine();

                // This walks the inner-exception chain so that each wrapped exception gets its own
                // type, message and stack trace block.
                while (ex != null)
                {
                    writer.WriteLine(ex.GetType().FullName);
                    writer.WriteLine("Message : " + ex.Message);
                    writer.WriteLine("StackTrace : " + ex.StackTrace);

                    ex = ex.InnerException;

                }


            }

        }

        /// <summary>
        /// Set connection strings from config
        /// </summary>
        public static void SetConnectionString()
        {
            // Both connection strings are read from configuration on every call. A missing entry
            // makes the indexer return null, so the .ConnectionString access throws
            // NullReferenceException.
            SocietyManagementApi.BL.SocietyDbEntities.strConnectionString = ConfigurationManager.ConnectionStrings["SocMgmtConnString"].ConnectionString;
            SocietyManagementApi.BL.SocietyDbEntities.strEntitiesConnectionString = ConfigurationManager.ConnectionStrings["SocMgmtEFConnString"].ConnectionString;
        }

        public static HttpResponseMessage CreateResponse(HttpStatusCode httpStatusCode, string str, String mediaType)
        {
            HttpResponseMessage response = new HttpResponseMessage(httpStatusCode);

            // The mediaType argument is never used here; the content is always UTF-8 text/plain.
            response.Content = new StringContent(str, UnicodeEncoding.UTF8, "text/plain");

            return response;
        }


        /// <summary>
        /// Check SQL Server connectivity
        /// </summary>
        /// <returns>true if connected else false</returns>
        public static bool CheckServerAvailability()
        {
            // This opens and closes a connection only to test that the database can be reached.
            // Only a SqlException is turned into false.
            using (var connection = new SqlConnection(BL.SocietyDbEntities.strConnectionString))
            {
                try
                {
                    connection.Open();
                    connection.Close();
                    return true;
                }
                catch (SqlException)
                {
                    return false;
                }
            }
        }


    }
}
