/*
 * Acts as a Web API authorization filter for every action marked [BasicAuthentication]. It checks,
 * in this order, that the request has an Authorization header, that the database answers, that
 * strToken and strDeviceID headers are present, that the token passes PubVar.ValidateToken, and
 * that the Basic credentials match a user through BL.User.GetData. Each failed check sets a 401
 * response, and the action then never runs. On success it leaves actionContext.Response unset, so
 * the pipeline moves on to the action. It also records the user in Thread.CurrentPrincipal,
 * HttpContext.Current.User and the thread-static PubVar fields, where the controllers later read
 * PubVar.curUser.
 */
namespace SocietyManagementApi
{
    using SocietyManagement.EN;
    using SocietyManagementApi.Models;
    using System;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Web.Http.Controllers;
    using System.Web.Http.Filters;

    public class BasicAuthenticationAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            // This checks only that the header exists. The scheme is not compared, so the
            // Parameter read further down is used whatever scheme the client sent.
            if (actionContext.Request.Headers.Authorization == null)
            {
                // Each rejection here writes into the single static Ext.oResp instance and then
                // serializes it as the 401 body.
                Ext.oResp.success = false;
                Ext.oResp.message = "Error: Unauthorized Api access.";

                //Respond with Status 401 and response message 
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized,Ext.oResp);
            }
            else
            {
                // This must run before CheckServerAvailability, which opens a connection using the
                // BL.SocietyDbEntities.strConnectionString that this call assigns.
                Ext.SetConnectionString();
                if (CheckServerAvailability() == false)
                {
                    Ext.oResp.success = false;
                    Ext.oResp.message = "Error: Database connectivity issue. Contact System Administrator.";

                    //Respond with Status 401 and response message 
                    actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized, Ext.oResp);
                    // The early return stops the header and credential checks from running once
                    // the database has been found unreachable.
                    return;
                }
                //Get Token and Device ID from Header Request
                string strToken = "";
                string strDeviceID = "";

                if (actionContext.Request.Headers.Contains("strToken"))
                {
                    // If the header is repeated, only its first value is used.
                    strToken = actionContext.Request.Headers.GetValues("strToken").First();
                }
                else
                {
                    Ext.oResp.success = false;
                    Ext.oResp.message = "Error: Token not exist";
                    //Respond with Status 401 and response message 
                    actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized, Ext.oResp);
                    return;
                }

                if (actionContext.Request.Headers.Contains("strDeviceID"))
                {
                    strDeviceID = actionContext.Request.Headers.GetValues("strDeviceID").First();
                }
                else
                {
                    Ext.oResp.success = false;
                    Ext.oResp.message = "Error: Invalid Devlice ID";
                    //Respond with Status 401 and response message 
                    actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized, Ext.oResp);
                    return;
                }

                // This checks the token sent as a header. The controllers check the token from the
                // route again on their own.
                if (PubVar.ValidateToken(strToken) == false)
                {
                    Ext.oResp.success = false;
                    Ext.oResp.message = "Error: Unauthorized api access...";

                    //Respond with Status 401 and response message 
                    actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized,Ext.oResp);
                    return;
                }

                //Get UserName and Password from Authorization Header
                string authenticationToken = actionContext.Request.Headers.Authorization.Parameter;
                // Basic credentials arrive as base64 text of "username:password". This line and
                // the split below sit outside the try, so invalid base64 throws FormatException,
                // and a value without a colon throws IndexOutOfRangeException at [1]; neither is
                // turned into a 401 here.
                string decodedAuthenticationToken = Encoding.UTF8.GetString(Convert.FromBase64String(authenticationToken));
                // Split cuts at every colon, so "bob:a:b" gives username "bob" and password "a".
                string[] usernamePasswordArray = decodedAuthenticationToken.Split(':');
                string username = usernamePasswordArray[0];
                string password = usernamePasswordArray[1];

                //Check Credential
                SocietyManagementApi.BL.User objUser = new SocietyManagementApi.BL.User();

                try
                {
                    // A null result counts as a failed login. Any exception thrown by the lookup
                    // becomes a 401 whose message carries the exception text.
                    var userObj = objUser.GetData(username, password);
                    if (userObj != null)
                    {                  
                            //Set User ID in Context
                            var identity = new GenericIdentity(userObj.UserID.ToString());
                            GenericPrincipal objGenericPrincipal = new GenericPrincipal(identity, null);

                            // PubVar's fields are [ThreadStatic], so these values can be seen only
                            // by code running on this same thread.
                            Thread.CurrentPrincipal = objGenericPrincipal;
                            PubVar.curUser = userObj;
                            PubVar.UserID = userObj.UserID;
                            PubVar.DeviceID = strDeviceID;

                            // HttpContext.Current is null when the API is not hosted under
                            // ASP.NET, so the principal is set on it only when it exists.
                            if ((HttpContext.Current != null))
                            {
                                HttpContext.Current.User = objGenericPrincipal;
                            }
                    }
                    else
                    {
                        Ext.oResp.success = false;
                        Ext.oResp.message = "Error: Invalid User name or password.";

                        //Respond with Status 401 and response message 
                        actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized, Ext.oResp);
                    }
                }
                catch (Exception ex)
                {
                    Ext.oResp.success = false;
                    Ext.oResp.message = "Error: " + ex.Message;

                    actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized,Ext.oResp);
                }
            }
        }
        /// <summary>
        /// This opens and closes one connection as a ping. Only a SqlException gives false; other
        /// exceptions from a malformed or missing connection string reach the caller.
        /// </summary>
        public bool CheckServerAvailability()
        {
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
