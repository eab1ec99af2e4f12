/*
 * Handles GET GetHospitalList/{strToken}/{strDeviceID}/{intDoctorBranchID} and returns the
 * hospitals linked to one doctor branch. It runs the shared checks in order: route token,
 * connection strings, database ping, and the current user loaded by PubVar.curUser.UserID. It then
 * asks BL.Hospitals for the list and encrypts its JSON with the key derived from the device ID. A
 * non-numeric intDoctorBranchID does not bind to the int route parameter, so such a request never
 * reaches this method.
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


    public class GetHospitalListController : ApiController
    {
        /// <summary>
        /// Route: GetHospitalList/{strToken}/{strDeviceID}/{intDoctorBranchID}
        /// Description: The service is used to get the hospital list of a doctor branch
        /// </summary>
        /// <param name="strToken">Token Key for authorized device</param>
        /// <param name="strDeviceID">Unique Device ID</param>
        /// <param name="intDoctorBranchID">Doctor Branch ID</param>
        /// <returns></returns>
        [BasicAuthentication]
        [Route("GetHospitalList/{strToken}/{strDeviceID}/{intDoctorBranchID}")]
        [HttpGet]
        public HttpResponseMessage GET(string strToken, string strDeviceID, int intDoctorBranchID)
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
                // A missing user row gives 401 even though the filter has already authenticated
                // the caller.
                tblUser objCurUser = objUser.GetData(PubVar.curUser.UserID);
                if (objCurUser == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyDbEntities.ToJson("Error: Invalid User Detail"), "text/plain");
                }


                BL.Hospitals objHospitals = new BL.Hospitals();
                // The first argument is fixed at 1 for every call; only the branch ID comes from
                // the request.
                List<viewHospitalList> lstHospital = objHospitals.GetHospitalsList(1, intDoctorBranchID);
                if (lstHospital == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.BadRequest, SocietyDbEntities.ToJson("Error: Invalid Hospital List Object"), "text/plain");
                }

                // The same device ID always produces the same key, so the client decrypts with the
                // key it derives from its own device ID.
                return Ext.CreateResponse(HttpStatusCode.OK, clsCryptoHelper.Encrypt(lstHospital.ToJson(),Ext.GetNewDeviceID(strDeviceID)), "text/plain");
                

            }
            catch (Exception ex)
            {
                // The exception is logged and then falls through to the generic 400 below.
                Ext.WriteErrorLog(ex);
            }
            return Ext.CreateResponse(HttpStatusCode.BadRequest, "Error: Unknown", "text/plain");
           
        }

    }
}
