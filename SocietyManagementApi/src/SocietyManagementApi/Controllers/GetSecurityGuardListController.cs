/*
 * Handles GET GetSecurityGuardList/{strToken}/{strDeviceID}/{intUserID} and returns the full
 * security guard list. It checks the route token, sets the connection strings and pings the
 * database. Unlike the sibling controllers, it checks that the user given by intUserID in the
 * route exists, and it does not look at PubVar.curUser. The guard list from BL.SecurityGuard is
 * serialized, encrypted with the device-derived key and returned as text/plain. Exceptions are
 * logged and answered with a 400 "Error: Unknown".
 */
namespace SocietyManagementApi.Controllers
{
    using SocietyManagement.EN;
    using SocietyManagementApi.BL;
    using SocietyDbEntities = SocietyManagementApi.BL.SocietyDbEntities;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Web.Http;


    public class GetSecurityGuardListController : ApiController
    {
        /// <summary>
        /// Route: GetSecurityGuardList/{strToken}/{strDeviceID}/{intUserID}
        /// Description: The service is used to get the security guard list
        /// </summary>
        /// <param name="strToken">Token Key for authorized device</param>
        /// <param name="strDeviceID">Unique Device ID</param>
        /// <param name="intUserID">User ID</param>
        /// <returns></returns>
        [BasicAuthentication]
        [Route("GetSecurityGuardList/{strToken}/{strDeviceID}/{intUserID}")]
        [HttpGet]
        public HttpResponseMessage GET( string strToken, string strDeviceID, int intUserID)
        {
            try
            {
                //Check Valid Token
                if (PubVar.ValidateToken(strToken) == false)
                {
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyDbEntities.ToJson("Error: You are not authorized to use this Application."), "text/plain");
                }

                //Set connection string
                Ext.SetConnectionString();

                //Check Server Availability
                if (Ext.CheckServerAvailability() == false)
                {
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyDbEntities.ToJson("Error: Database connectivity issue. Contact System Administrator."), "text/plain");
                }

                //Get User Object
                BL.User objUser = new BL.User();
                // The existence check uses the route's intUserID, so it passes for any existing
                // user ID, whichever user the filter authenticated.
                tblUser objCurUser = objUser.GetData(intUserID);
                if (objCurUser == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyDbEntities.ToJson("Error: Invalid User Detail"), "text/plain");
                }


                BL.SecurityGuard objSecurityGuard = new BL.SecurityGuard();
                // The query takes no argument, so intUserID affects only the check above and not
                // which rows come back.
                List<viewSecurityGuardList> data = objSecurityGuard.GetSecurityGuardList();
                if (data == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.BadRequest, SocietyDbEntities.ToJson("Error: Invalid Apartment Object"), "text/plain");
                }

                // The list is serialized to JSON and encrypted with the device-derived key.
                return Ext.CreateResponse(HttpStatusCode.OK, clsCryptoHelper.Encrypt(data.ToJson(),Ext.GetNewDeviceID(strDeviceID)), "text/plain");
                

            }
            catch (Exception ex)
            {
                Ext.WriteErrorLog(ex);
            }
            return Ext.CreateResponse(HttpStatusCode.BadRequest, "Error: Unknown", "text/plain");
           
        }

    }
}
