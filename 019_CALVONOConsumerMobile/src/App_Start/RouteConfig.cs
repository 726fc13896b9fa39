using System.Web.Mvc;
using System.Web.Routing;

namespace CALVONO.Consumer.Mobile
{
    /// <summary>
    /// Routes outside the areas: {controller}/{action}/{id}, defaulting to Home/Index, on the
    /// controllers of CALVONO.Consumer.Mobile.Controllers (the areas have same-named controllers).
    /// </summary>
    public static class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "CALVONO.Consumer.Mobile.Controllers" }
            );
        }
    }
}
