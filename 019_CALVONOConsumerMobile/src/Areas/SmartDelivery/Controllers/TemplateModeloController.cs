/*
 * Renders a set of SmartDelivery page layouts for users in the role; each action returns its
 * same-named view with no model or data.
 */
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.Controllers
{
    [Authorize(Roles = "SmartDelivery")]
    public class TemplateModeloController : Controller
    {
        public ActionResult Login()
        {
            return View();
        }

        /// <summary>
        /// Like every action here, this depends only on a view file named after the action.
        /// </summary>
        public ActionResult Lablayout()
        {
            return View();
        }
        public ActionResult Produzindo()
        {
            return View();
        }
        public ActionResult Produzir()
        {
            return View();
        }
        public ActionResult Rota()
        {
            return View();
        }
        public ActionResult Slidedemo()
        {
            return View();
        }
        public ActionResult Temp()
        {
            return View();
        }

        public ActionResult Template()
        {
            return View();
        }

    }
}
