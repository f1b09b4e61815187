/*
 * Configures the application once at start-up and maps request URLs to WCF REST service classes.
 * Application_Start installs the logging and caching factories and then registers one route per
 * service type, under a "reg/" or "shop/" area prefix followed by a version segment.
 * Application_BeginRequest ends cross-origin preflight requests before any route sees them. The
 * remaining event handlers are empty.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Routing;
using System.Web.SessionState;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System.ServiceModel.Web;

using Wshelper;
using Wshelper.Logging;
using Wshelper.Caching;

namespace RegistrationSystem
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // The factories are installed before the routes are registered, so any service
            // handling a request can call LoggerFactory.CreateLog, as the catch blocks in
            // CareerPlanSign do.
            LoggerFactory.SetCurrent(new Log4netLoggerFactory());

            CacheFactory.SetCurrent(new MemoryCacheFactory());

            RegisterRoutes();
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            // A request is ended here only when it carries an Origin header and also uses OPTIONS,
            // so preflight checks get an empty response without invoking a service. OPTIONS
            // requests without an Origin header still continue.
            if (Request.Headers.AllKeys.Contains("Origin") && Request.HttpMethod == "OPTIONS")
            {
                Response.End();
            }
            
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {

        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }

        private void RegisterRoutes()
        {
            // The same routePrefix can appear under both helpers: "login" becomes reg/v1.0/login
            // here and shop/v1.0/login below, and the area prefix keeps them apart.
            RouteTable.Routes.Add(MobileServiceRoute("login", typeof(REST.Login), "v1.0"));
            RouteTable.Routes.Add(MobileServiceRoute("careerplansign", typeof(REST.CareerPlanSign), "v1.0"));
            RouteTable.Routes.Add(MobileServiceRoute("collegebaseinfo", typeof(REST.CollegeBaseInfo), "v1.0"));
            RouteTable.Routes.Add(MobileServiceRoute("volunteermothed", typeof(REST.VolunteerMothed), "v1.0"));

            RouteTable.Routes.Add(ShopServiceRoute("login", typeof(REST.Shop.ShopLogin), "v1.0"));
            RouteTable.Routes.Add(ShopServiceRoute("product", typeof(REST.Shop.ProductList), "v1.0"));
            RouteTable.Routes.Add(ShopServiceRoute("material", typeof(REST.Shop.MaterialList), "v1.0"));
            RouteTable.Routes.Add(ShopServiceRoute("address", typeof(REST.Shop.ShopAddress), "v1.0"));
            RouteTable.Routes.Add(ShopServiceRoute("order", typeof(REST.Shop.Order), "v1.0"));
            RouteTable.Routes.Add(ShopServiceRoute("myorder", typeof(REST.Shop.MyOrder), "v1.0"));
            RouteTable.Routes.Add(ShopServiceRoute("sendphone", typeof(REST.Shop.SendPhone), "v1.0"));
        }

        private ServiceRoute MobileServiceRoute(string routePrefix, Type serviceType, string version)
        {
            // For routePrefix "careerplansign" and version "v1.0", the route URL is
            // reg/v1.0/careerplansign, and each operation's UriTemplate is appended after it, such
            // as reg/v1.0/careerplansign/isreg.
            version = "reg/" + version + "/";
            return new ServiceRoute(version + routePrefix, new WebServiceHostFactory(), serviceType);
        }

        private ServiceRoute ShopServiceRoute(string routePrefix, Type serviceType, string version)
        {
            version = "shop/" + version + "/";
            return new ServiceRoute(version + routePrefix, new WebServiceHostFactory(), serviceType);
        }
    }
}
