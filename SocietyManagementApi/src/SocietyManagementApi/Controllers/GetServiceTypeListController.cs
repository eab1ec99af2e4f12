/*
 * Handles GET GetServiceTypeList/{strToken}/{strDeviceID}, which takes no filter and returns all
 * service types from BL.ServiceType. It runs the same steps as the other controllers: route token,
 * connection strings, database ping, and the current user looked up by PubVar.curUser.UserID. The
 * resulting list is serialized to JSON, encrypted with a key built from the device ID and returned
 * as text/plain. The IDs in this list are presumably the values a client passes to
 * GetServiceProviderList, though only the caller decides that.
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


    public class GetServiceTypeListController : ApiController
    {
        /// <summary>
        /// Route: GetServiceTypeList/{strToken}/{strDeviceID}
        /// Description: The service is used to get the service type list
        /// </summary>
        /// <param name="strToken">Token Key for authorized device</param>
        /// <param name="strDeviceID">Unique Device ID</param>
        /// <returns></returns>
        [BasicAuthentication]
        [Route("GetServiceTypeList/{strToken}/{strDeviceID}")]
        [HttpGet]
        public HttpResponseMessage GET(string strToken, string strDeviceID)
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
                // This is a second lookup, by ID, after the filter's lookup by username and
                // password. It returns 401 if the user row has since gone.
                tblUser objCurUser = objUser.GetData(PubVar.curUser.UserID);
                if (objCurUser == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyDbEntities.ToJson("Error: Invalid User Detail"), "text/plain");
                }


                BL.ServiceType objServiceType = new BL.ServiceType();
                List<tblServiceType> lstServiceType = objServiceType.GetServiceTypeList();
                if (lstServiceType == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.BadRequest, SocietyDbEntities.ToJson("Error: Invalid Service Type Object"), "text/plain");
                }

                // The third argument to Ext.CreateResponse is ignored there, and every response is
                // sent as text/plain.
                return Ext.CreateResponse(HttpStatusCode.OK, clsCryptoHelper.Encrypt(lstServiceType.ToJson(), Ext.GetNewDeviceID(strDeviceID)), "text/plain");


            }
            catch (Exception ex)
            {
                Ext.WriteErrorLog(ex);
            }
            return Ext.CreateResponse(HttpStatusCode.BadRequest, "Error: Unknown", "text/plain");

        }

    }
}
