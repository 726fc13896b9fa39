/*
 * Registers the SmartDelivery MVC area with one default route, so a URL of the form
 * SmartDelivery/{controller}/{action}/{id} goes to App/Index when the controller and action are
 * left out.
 */
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery
{
    public class SmartDeliveryAreaRegistration : AreaRegistration
    {
        public override string AreaName => "SmartDelivery";

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "SmartDelivery_default",
                "SmartDelivery/{controller}/{action}/{id}",
                new { controller = "App", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
