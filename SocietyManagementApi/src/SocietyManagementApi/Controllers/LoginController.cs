/*
 * Answers a login request from PubVar.curUser as it stands when this action runs. A present user
 * gets a 200 with that user as encrypted JSON. An absent user gets a 403 whose encrypted body is
 * the shared Ext.oResp object marked as failed.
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
    public class LoginController : ApiController
    {
        [BasicAuthentication]
        [Route("Login")]
        [HttpGet]
        public HttpResponseMessage GET()
        {
            // This sits outside the try, so an exception here does not become the 500 reply.
            Ext.SetConnectionString();
            try
            {
                if (PubVar.curUser != null)
                    return Request.CreateResponse(HttpStatusCode.OK, clsCryptoHelper.Encrypt(Ext.ToJSON(PubVar.curUser), Ext.GetNewDeviceID(PubVar.DeviceID)));
                else
                {
                    Ext.oResp.success = false;
                    Ext.oResp.message = "Invalid User Name or Password";
                    return Request.CreateResponse(HttpStatusCode.Forbidden, clsCryptoHelper.Encrypt(Ext.ToJSON(Ext.oResp), Ext.GetNewDeviceID(PubVar.DeviceID)));
                }
            }
            catch (Exception ex)
            {
                Ext.oResp.success = false;
                Ext.oResp.message = "Error : " + ex.ToString();
                // The exception object itself is the 500 body, serialized by the Web API
                // formatter.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex);
            }
        }

    }
}
