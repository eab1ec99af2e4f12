/*
 * Serves the apartment list to an authenticated client as encrypted text. The request passes the
 * BasicAuthentication attribute, the token check, a database reachability check and a lookup of
 * the current user. Each failed step returns a plain-text error at once. On success the list is
 * serialized to JSON and encrypted with a key derived from the device ID in the route.
 */
using SocietyManagementApi.BL;
using System;
using System.Web.Http;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using SocietyManagement.EN;

namespace SocietyManagementApi.Controllers
{
    public class GetApartmentListController : ApiController
    {
        [BasicAuthentication]
        [Route("GetApartmentList/{strToken}/{strDeviceID}/{intUserID}")]
        [HttpGet]
        public HttpResponseMessage GET(string strToken, string strDeviceID, int intUserID)
        {
            try
            {
                if (!PubVar.ValidateToken(strToken))
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyManagementApi.BL.SocietyDbEntities.ToJson("Error: You are not authorized to use this Application."), "text/plain");
                Ext.SetConnectionString();
                if (!Ext.CheckServerAvailability())
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyManagementApi.BL.SocietyDbEntities.ToJson("Error: Database connectivity issue. Contact System Administrator."), "text/plain");
                User _User = new User();
                // The user ID comes from PubVar.curUser. If that is null, the dereference throws
                // and the catch turns it into the 400 "Error: Unknown" reply.
                var userData = _User.GetData(PubVar.curUser.UserID);
                if (userData == null)
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyManagementApi.BL.SocietyDbEntities.ToJson("Error: Invalid User Detail"), "text/plain");

                Apartment _Apartment = new Apartment();
                var lstApartment = _Apartment.GetApartmentList();
                if (lstApartment == null)
                    return Ext.CreateResponse(HttpStatusCode.BadRequest, SocietyManagementApi.BL.SocietyDbEntities.ToJson("Error: Invalid Apartment Object"), "text/plain");

                // The error bodies above go through ToJson, but this body is ciphertext, so the
                // client must decrypt it with the same device-derived key.
                return Ext.CreateResponse(HttpStatusCode.OK, clsCryptoHelper.Encrypt(SocietyManagementApi.BL.SocietyDbEntities.ToJson(lstApartment), Ext.GetNewDeviceID(strDeviceID)), "text/plain");
            }
            catch (Exception ex)
            {
                // Logs any exception and falls through to the plain, non-JSON 400 reply below.
                Ext.WriteErrorLog(ex);
            }
            return Ext.CreateResponse(HttpStatusCode.BadRequest, "Error: Unknown", "text/plain");
        }
    }
}
