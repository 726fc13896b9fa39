/*
 * Signs a user into SmartDelivery from a point-of-sale link carrying a one-time token, with no
 * password. The presented token is checked against a pending record stored as JSON in one
 * configuration parameter: not expired, within the time window, and matching its hash. The record
 * is then consumed in the database. Only then is the active user loaded, checked for the PDV
 * permission and signed in with a claims identity. Every failed check goes to the manual Comanda
 * login with a return URL to the SmartDelivery app.
 */
using Microsoft.Owin.Security;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Consumer.Data.Enumeradores;
using CALVONO.Consumer.Mobile.Helpers;
using System;
using System.Linq;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using Consumer.Services.Config;
using Consumer.Services.V20;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Mobile.Controllers;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.Controllers
{
    // Endpoint público de entrada via token assinado
    [AllowAnonymous]
    public class PdvAuthController : BaseController
    {
        public ActionResult Login(string token, string tema, string origem)
        {
            // Any existing session is dropped first, so a failed token never leaves the previous
            // user signed in.
            Auth.SignOut();

            Helpers.TelemetriaSmartDelivery.LembrarOrigem(HttpContext, origem);

            // Sem token: comportamento legado (usuário informa credenciais manualmente)
            if (string.IsNullOrEmpty(token))
                return RedirecionarParaLoginManual();

            var configuracaoService = new ConfiguracaoService(null, db);

            // The pending record lives in one configuration parameter; an empty value means no
            // login is pending.
            var tokenJson = configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.SdPdvAuthToken).Model;

            if (string.IsNullOrEmpty(tokenJson))
                return RedirecionarParaLoginManual();

            SdPdvAuthTokenInfo info;
            try
            {
                info = JsonConvert.DeserializeObject<SdPdvAuthTokenInfo>(tokenJson);
            }
            catch (Exception)
            {
                return RedirecionarParaLoginManual();
            }

            // The record passes only when it is present, Expirado is false, and ExpiraUtc is at
            // most 90 seconds after the current UTC time.
            if (info == null || info.Expirado || info.ExpiraUtc > DateTime.UtcNow.AddSeconds(90))
                return RedirecionarParaLoginManual();

            // Only a hash of the presented token is compared with the stored hash, and letter case
            // is ignored.
            if (!string.Equals(SdPdvAuthTokenInfo.GerarHash(token), info.Hash, StringComparison.OrdinalIgnoreCase))
                return RedirecionarParaLoginManual();

            // Consome o token antes de autenticar: garante uso único mesmo se o login posterior falhar.
            // UPDATE atômico: só um dos processos competidores consegue limpar o registro.
            // Se afetar 0 linhas, outro processo já consumiu a intenção.
            var linhasConsumidas = db.Database.ExecuteSqlCommand(
                "UPDATE CONFIGURACAO SET VALOR = '' WHERE PARAMETRO = {0} AND VALOR = {1}",
                ParametrosEnum.SdPdvAuthToken.Parametro, tokenJson);

            // Any count other than exactly one row falls back to manual login.
            if (linhasConsumidas != 1)
                return RedirecionarParaLoginManual();

            // Carrega o usuário e autentica via claims identity (sem mexer em senha/hash)
            var usuario = db.USUARIOS.SingleOrDefault(u => u.CODIGO == info.CodUsuario
                && u.ATIVO == "S");

            // Only a user whose CODIGO matches the record and whose ATIVO is "S" is accepted.
            if (usuario == null)
                return RedirecionarParaLoginManual();

            // The token is already consumed at this point, so a user without the PDV permission
            // needs a new token to try again.
            if (!db.USUARIOS.TemPermissao(usuario.LOGIN, Permissoes.Smartdelivery_PDV))
                return RedirecionarParaLoginManual();

            var identity = IdentityHelper.CriarIdentity(db, usuario);

            // The cookie is non-persistent, so the session does not outlive the browser session.
            Auth.SignIn(new AuthenticationProperties { IsPersistent = false }, identity);

            // The tema value from the link is recorded on the response through SdHostPdv.
            Helpers.SdHostPdv.Marcar(Response, tema);

            // App settings and the configuration cache are reloaded from the database before the
            // redirect.
            AppSettings.InicializarFromBD();
            ConfiguracaoFlyweight.Refresh();

            return RedirectToAction("Index", "App", new { area = "SmartDelivery" });
        }

        /// <summary>
        /// All failure paths share this redirect, so after a manual login the user lands on the
        /// SmartDelivery app.
        /// </summary>
        private ActionResult RedirecionarParaLoginManual()
        {
            var returnUrl = Url.Action("Index", "App", new { area = "SmartDelivery" });
            return RedirectToAction("Login", "Account", new { area = "Comanda", ReturnUrl = returnUrl });
        }
    }
}
