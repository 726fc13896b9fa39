/*
 * Dispatches login requests. A database failure sends the user to setup, return URLs mentioning
 * comanda or smartdelivery go to the Comanda login, and all others go to the Cardapio login.
 */
using System.Linq;
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Controllers
{
    public class LoginController : BaseController
    {
        public ActionResult Index(string returnUrl = null)
        {
            try
            {
                // The query only probes the database; an exception of any kind redirects to
                // Config.
                var config = db.CONFIG.Any();
            }
            catch
            {
                return RedirectToAction("Config", "Home");
            }

            if (returnUrl != null)
            {
                // Case-insensitive substring match, so "/SmartDelivery/App" goes to the Comanda
                // login.
                if (returnUrl.ToLower().Contains("comanda") || returnUrl.ToLower().Contains("smartdelivery"))
                {
                    return RedirectToAction("Login", "Account", new { area = "Comanda", returnUrl });
                }
            }

            return RedirectToAction("Index", "Login", new { area = "Cardapio", returnUrl });
        }
    }
}
