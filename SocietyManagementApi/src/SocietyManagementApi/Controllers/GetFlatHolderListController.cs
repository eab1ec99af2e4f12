/*
 * Returns the flat holders of one apartment, encrypted for the calling device. Before any data is
 * read, the request must pass the BasicAuthentication attribute, a route token check, a database
 * reachability check and a lookup of PubVar.curUser. Any refusal returns a plain-text error at
 * once. The list comes from FlatHolder, is serialized and encrypted, and any exception becomes a
 * generic 400.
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
    public class GetFlatHolderListController : ApiController
    {
        [BasicAuthentication]
        [Route("GetFlatHolderList/{strToken}/{strDeviceID}/{intApartmentID}")]
        [HttpGet]
        public HttpResponseMessage GET(string strToken, string strDeviceID, int intApartmentID)
        {
            try
            {
                if (!PubVar.ValidateToken(strToken))
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyManagementApi.BL.SocietyDbEntities.ToJson("Error: You are not authorized to use this Application."), "text/plain");
                // Called before any database work in this action.
                Ext.SetConnectionString();
                if (!Ext.CheckServerAvailability())
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyManagementApi.BL.SocietyDbEntities.ToJson("Error: Database connectivity issue. Contact System Administrator."), "text/plain");
                User _User = new User();
                var userData = _User.GetData(PubVar.curUser.UserID);
                if (userData == null)
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyManagementApi.BL.SocietyDbEntities.ToJson("Error: Invalid User Detail"), "text/plain");

                FlatHolder _FlatHolder = new FlatHolder();
                // GetFlatHolderList ends in ToList, so an apartment with no holders yields an
                // empty list and a 200 reply rather than the 400 below.
                var objFlatHolderList = _FlatHolder.GetFlatHolderList(intApartmentID);
                if (objFlatHolderList == null)
                    return Ext.CreateResponse(HttpStatusCode.BadRequest, SocietyManagementApi.BL.SocietyDbEntities.ToJson("Error: Invalid Flat Object"), "text/plain");

                return Ext.CreateResponse(HttpStatusCode.OK, clsCryptoHelper.Encrypt(SocietyManagementApi.BL.SocietyDbEntities.ToJson(objFlatHolderList), Ext.GetNewDeviceID(strDeviceID)), "text/plain");
            }
            catch (Exception ex)
            {
                // Any exception, including a null PubVar.curUser, is logged here and answered with
                // the plain 400 "Error: Unknown" after the catch.
                Ext.WriteErrorLog(ex);
            }
            return Ext.CreateResponse(HttpStatusCode.BadRequest, "Error: Unknown", "text/plain");
        }
    }
}
