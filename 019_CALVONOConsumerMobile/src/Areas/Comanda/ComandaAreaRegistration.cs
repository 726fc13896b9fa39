/*
 * Registers the Comanda MVC area with one default route, so URLs of the form
 * Comanda/controller/action/id reach controllers in this area, with Home and Index used when
 * segments are left out.
 */
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.Comanda
{
    public class ComandaAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Comanda";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // The namespaces argument limits controller lookup to the area's Controllers
            // namespace, so a same-named controller elsewhere does not cause an ambiguous match.
            context.MapRoute(
                "Comanda_default",
                "Comanda/{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "CALVONO.Consumer.Mobile.Areas.Comanda.Controllers" }
            );
        }
    }
}
