/*
 * Handles GET GetVehicleList/{strToken}/{strDeviceID}/{intApartmentID} and returns the vehicles of
 * one apartment. It uses the int overload of BL.Vehicle.GetVehicleList, whereas FindVehicleDetail
 * calls the overload that takes a vehicle number string. Before querying, it checks the route
 * token, loads the connection strings, pings the database and reloads the current user from
 * PubVar.curUser. The result is serialized to JSON, encrypted with the device-derived key and
 * returned. Any exception is logged to Error.txt and answered with a 400 "Error: Unknown".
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


    public class GetVehicleListController : ApiController
    {
        /// <summary>
        /// Route: GetVehicleList/{strToken}/{strDeviceID}/{intApartmentID}
        /// Description: The service is used to get the vehicle list of an apartment
        /// </summary>
        /// <param name="strToken">Token Key for authorized device</param>
        /// <param name="strDeviceID">Unique Device ID</param>
        /// <param name="intApartmentID">Apartment ID</param>
        /// <returns></returns>
        [BasicAuthentication]
        [Route("GetVehicleList/{strToken}/{strDeviceID}/{intApartmentID}")]
        [HttpGet]
        public HttpResponseMessage GET(string strToken, string strDeviceID, int intApartmentID)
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
                    // The database ping opens a real connection on every request before the data
                    // query runs.
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyDbEntities.ToJson("Error: Database connectivity issue. Contact System Administrator."), "text/plain");
                }

                //Get User Object
                BL.User objUser = new BL.User();
                tblUser objCurUser = objUser.GetData(PubVar.curUser.UserID);
                if (objCurUser == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.Unauthorized, SocietyDbEntities.ToJson("Error: Invalid User Detail"), "text/plain");
                }


                BL.Vehicle objVehicle = new BL.Vehicle();
                // A null result means the query gave nothing usable; an apartment with no vehicles
                // is expected to give an empty list instead.
                List<viewVehicleList> lstVehicle = objVehicle.GetVehicleList(intApartmentID);
                if (lstVehicle == null)
                {
                    return Ext.CreateResponse(HttpStatusCode.BadRequest, SocietyDbEntities.ToJson("Error: Invalid Vehicle Object"), "text/plain");
                }

                // The key from Ext.GetNewDeviceID is padded again inside Encrypt, giving a 16-byte
                // AES key.
                return Ext.CreateResponse(HttpStatusCode.OK, clsCryptoHelper.Encrypt(lstVehicle.ToJson(),Ext.GetNewDeviceID(strDeviceID)), "text/plain");
                

            }
            catch (Exception ex)
            {
                Ext.WriteErrorLog(ex);
            }
            return Ext.CreateResponse(HttpStatusCode.BadRequest, "Error: Unknown", "text/plain");
           
        }

    }
}
