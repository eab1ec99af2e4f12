/*
 * Registers the Web API configuration through WebApiConfig.Register once, when the application
 * starts.
 */
namespace SocietyManagementApi
{
    using System.Web;
    using System.Web.Http;
    using System.Web.Routing;

    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
