/*
 * Defines the WCF REST contract for the service. Each operation returns its result as a single
 * JSON string and takes the device ID and token as query-string values.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace SocietyManagementApi
{
    [ServiceContract]
    public interface ISocMgmt
    {
        /// <summary>
        /// With WrappedRequest, the POST body must be a JSON object whose properties are named
        /// after the parameters not bound in the URI. For example:
        /// {"strUserName":"u","strPassword":"p"}.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/Login?strDeviceID={strDeviceID}&strToken={strToken}",
                   BodyStyle = WebMessageBodyStyle.WrappedRequest,
                   RequestFormat = WebMessageFormat.Json,
                   ResponseFormat = WebMessageFormat.Json)]
        string Login(string strUserName, string strPassword, string strDeviceID, string strToken);
        /// <summary>
        /// A GET with every argument in the query string. intUserID must parse as an integer for
        /// the call to be dispatched.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/GetApartmentList?intUserID={intUserID}&strDeviceID={strDeviceID}&strToken={strToken}",
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  RequestFormat = WebMessageFormat.Json,
                  ResponseFormat = WebMessageFormat.Json)]
        string GetApartmentList(int intUserID, string strDeviceID, string strToken);
        /// <summary>
        /// Takes the apartment ID and the user ID together, so both must be supplied in the query
        /// string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/GetVehicleList?intApartmentID={intApartmentID}&intUserID={intUserID}&strDeviceID={strDeviceID}&strToken={strToken}",
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  RequestFormat = WebMessageFormat.Json,
                  ResponseFormat = WebMessageFormat.Json)]
        string GetVehicleList(int intApartmentID, int intUserID, string strDeviceID, string strToken);
    }
}
