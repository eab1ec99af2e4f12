/*
 * Registers the Web API routes on the HttpConfiguration it is given, first any attribute routes
 * and then a set of conventional routes. No template has an {action} segment, so each route fixes
 * its action through the defaults object, while the URL supplies the controller and string or
 * number values.
 */
using System.Web;
using System.Web.Http;

namespace SocietyManagementApi
{
    public static class WebApiConfig
    {
        /// <summary>
        /// Takes the configuration passed in by the caller and adds routes to it.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            // Web API routes
            config.MapHttpAttributeRoutes();

            #region Common API
            // A request such as Apartment/abc/dev1/5 yields strToken "abc", strDeviceID "dev1" and
            // intUserID "5". Web API binds these to action parameters with the same names.
            config.Routes.MapHttpRoute(
                name: "GetApartmentList",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}/{intUserID}",
                defaults: new { action = "GetApartmentList" }
            );

            config.Routes.MapHttpRoute(
                name: "GetSecurityGuardList",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}/{intUserID}",
                defaults: new { action = "GetSecurityGuardList" }
            );

            // Only the third placeholder's name differs from the route above; the URL shape is the
            // same.
            config.Routes.MapHttpRoute(
                name: "GetFlatHolderListApi",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}/{intApartmentID}",
                defaults: new { action = "GetFlatHolderList" }
            );

            config.Routes.MapHttpRoute(
                name: "GetVehicleListApi",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}/{intApartmentID}",
                defaults: new { action = "GetVehicleList" }
            );
            
            // strVehicleNo takes a whole segment, so a vehicle number holding a slash would not
            // match this route.
            config.Routes.MapHttpRoute(
                name: "FindVehicleDetailApi",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}/{strVehicleNo}",
                defaults: new { action = "FindVehicleDetail" }
            );

            // Templates with only two parameter segments match URLs three segments long.
            config.Routes.MapHttpRoute(
                name: "GetServiceTypeApi",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}",
                defaults: new { action = "GetServiceType" }
            );
            config.Routes.MapHttpRoute(
                name: "GetDoctorBranchListApi",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}",
                defaults: new { action = "GetDoctorBranchList" }
            );

            // intServiceTypeID is not constrained to digits, so any segment text matches.
            config.Routes.MapHttpRoute(
                name: "GetServiceProviderListApi",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}/{intServiceTypeID}",
                defaults: new { action = "GetServiceProviderList" }
                );

            config.Routes.MapHttpRoute(
                name: "GetHospitalListApi",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}/{intDoctorBranchID}",
                defaults: new { action = "GetHospitalList" }
                );

            config.Routes.MapHttpRoute(
                name: "GetBloodDonorListApi",
                routeTemplate: "{Controller}/{strToken}/{strDeviceID}/{strBloodGroup}",
                defaults: new { action = "GetBloodDonorList" }
                );

            // This route uses the same three-segment template as the two routes above it.
            config.Routes.MapHttpRoute(
                 name: "LoginApi",
                 routeTemplate: "{Controller}/{strToken}/{strDeviceID}",
                 defaults: new { action = "Login" }
              );

            #endregion
        }
    }
}
