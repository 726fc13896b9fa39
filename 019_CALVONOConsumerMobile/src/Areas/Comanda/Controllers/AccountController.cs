using System.Linq;
using System.Security.Claims;
using System.Web.Mvc;
using Microsoft.Owin.Security;
using Consumer.Resources.Mobile.Comanda.Controllers;
using Consumer.Services.V20;
using CALVONO.Consumer.Data.DbClient;
using CALVONO.Consumer.Mobile.App_Code;
using CALVONO.Consumer.Mobile.Areas.Comanda.Models;
using CALVONO.Consumer.Mobile.Controllers;
using CALVONO.Consumer.Mobile.Helpers;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Controllers
{
    /// <summary>
    /// Manual login of the Comanda and of the Smart Delivery (LoginController and the PdvAuth
    /// fallback send the user here).
    /// </summary>
    [AllowAnonymous]
    public class AccountController : BaseController
    {
        public ActionResult Login(string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;
            return View(new LoginViewModel());
        }

        /// <summary>
        /// The password is encrypted before authentication, as it is stored. The user must hold at
        /// least one of the areas' roles (ComandaMobile, SmartDelivery) to be signed in.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Login(LoginViewModel model, string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;

            if (!ModelState.IsValid)
                return View(model);

            var autenticacao = AppFacade.CriarServiceFactory().CriarAcessoService()
                .Autenticar(model.Login, SenhaUtils.Encriptar(model.Password));

            if (!autenticacao.Success || !autenticacao.Model.Autenticado)
            {
                ModelState.AddModelError(string.Empty, autenticacao.Success ? AccountControllerRes.LoginInvalido : autenticacao.Message);
                return View(model);
            }

            var codigoUsuario = autenticacao.Model.Acesso.CodigoUsuario;
            var usuario = db.USUARIOS.Single(u => u.CODIGO == codigoUsuario);
            var identity = IdentityHelper.CriarIdentity(db, usuario);

            if (!identity.HasClaim(ClaimTypes.Role, "ComandaMobile") && !identity.HasClaim(ClaimTypes.Role, "SmartDelivery"))
            {
                ModelState.AddModelError(string.Empty, AccountControllerRes.AcessoNaoLiberado);
                return View(model);
            }

            Auth.SignIn(new AuthenticationProperties { IsPersistent = model.RememberMe }, identity);

            // As after the PdvAuth sign-in, the cached settings are read again.
            AppSettings.InicializarFromBD();
            ConfiguracaoFlyweight.Refresh();

            if (Url.IsLocalUrl(returnUrl))
                return Redirect(returnUrl);

            return RedirectToAction("Index", "Home");
        }
    }
}
