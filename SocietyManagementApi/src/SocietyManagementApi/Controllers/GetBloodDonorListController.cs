/*
 * Handles GET GetBloodDonorList/{strToken}/{strDeviceID}/{strBloodGroup} once the
 * BasicAuthentication filter has accepted the request. It runs the same sequence as the other list
 * controllers: route token check, connection setup, database ping, and a reload of the current
 * user from PubVar.curUser. The blood group arrives base64 encoded in the route. It is decoded
 * before BL.BloodGroup.GetData looks up donors. The donor list is returned as JSON encrypted with
 * the device-derived key, and any exception is logged and answered with a 400 "Error: Unknown".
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


    public class GetBloodDonorListController : ApiController
    {
        /// <summary>
        /// Route: GetBloodDonorList/{strToken}/{strDeviceID}/{strBloodGroup}
        /// Description: The service is used to get the blood donor list of a blood group
        /// </summary>
        /// <param name="strToken">Token Key for authorized device</param>
        /// <param name="strDeviceID">Unique Device ID</param>
        /// <param name="strBloodGroup">Base64 encoded Blood Group</param>
        /// <returns></returns>
        [BasicAuthentication]
        [Route("GetBloodDonorList/{strToken}/{strDeviceID}/{strBloodGroup}")]
        [HttpGet]
        public HttpResponseMessage GET(string strToken, string strDeviceID, string strBloodGroup)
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
                    // A database that cannot be reached is reported with 401, not with a server
                    // error code.
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyDbEntities.ToJson("Error: Database connectivity issue. Contact System Administrator."), "text/plain");
                }

                //Get User Object
                BL.User objUser = new BL.User();
                tblUser objCurUser = objUser.GetData(PubVar.curUser.UserID);
                if (objCurUser == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyDbEntities.ToJson("Error: Invalid User Detail"), "text/plain");
                }

                

                BL.BloodGroup objBloodGroup =  new BL.BloodGroup();
                // DecodeFrom64 throws FormatException for text that is not valid base64, for
                // example an unpadded fragment. That exception ends in the catch and returns the
                // generic 400 rather than a specific message.
                List<viewBloodDonorList> data = objBloodGroup.GetData(strBloodGroup.DecodeFrom64());
                if (data == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.BadRequest, SocietyDbEntities.ToJson("Error: Invalid Service Provider Object"), "text/plain");
                }

                // An empty donor list is not null, so it is still encrypted and returned with 200.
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
