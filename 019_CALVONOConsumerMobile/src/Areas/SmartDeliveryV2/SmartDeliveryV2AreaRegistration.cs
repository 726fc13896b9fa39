/*
 * Registers the SmartDeliveryV2 area's single route, so URLs under SmartDeliveryV2/ reach its
 * controllers, with App/Index as defaults and an optional id.
 */
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2
{
    public class SmartDeliveryV2AreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "SmartDeliveryV2";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // For example, "SmartDeliveryV2" alone resolves to App.Index, and
            // "SmartDeliveryV2/X/Y/5" resolves to X.Y with id 5.
            context.MapRoute(
                "SmartDeliveryV2_default",
                "SmartDeliveryV2/{controller}/{action}/{id}",
                new { controller = "App", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
