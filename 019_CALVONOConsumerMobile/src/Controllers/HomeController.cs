/*
 * Entry and setup endpoints. Index sends an app with a valid connection to the Comanda area and
 * one without it to Config. Config, served only to local requests, tests a posted database
 * connection, writes it to the config file, applies it and restarts the application. The other
 * actions render an error page, a page built from ListarMesasOuComandas with a QR target URL, PNG
 * QR codes and the assembly version, and store a payment-method cookie.
 */
using Consumer.Common.Mobile;
using Consumer.Services.Config;
using QRCoder;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Mobile.Helpers;
using CALVONO.Consumer.Mobile.Models;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Controllers
{
    [AllowAnonymous]
    public class HomeController : BaseController
    {
        public ActionResult Index()
        {
            // Checked before any database use, so an unconfigured install lands on the setup page
            // instead of failing.
            if (!ConfiguracaoConexao.EstaValida())
            {
                return RedirectToAction("Config");
            }

            var configuracaoService = new ConfiguracaoService(null, db);

            ViewBag.HabilitarPedidos = configuracaoService.RetornarConfiguracao<bool>(ParametrosEnum.HabilitarPedidos).Model;

            return RedirectToAction("Index", "Home", new { area = "Comanda" });
        }

        public ActionResult Error(int? http)
        {
            // Only 404 changes the status; TrySkipIisCustomErrors stops IIS from replacing this
            // view with its own error page.
            if (http == 404)
            {
                Response.StatusCode = 404;
                Response.TrySkipIisCustomErrors = true;
                ViewBag.PaginaNaoEncontrada = true;
            }

            return View();
        }

        public ActionResult QRCode(string url)
        {
            // Without a url, the current request URL minus "/Home/QRCode", in any case, is used;
            // for example ".../app/Home/QRCode" becomes ".../app".
            url = url ?? Regex.Replace(Request.Url.ToString(), "/Home/QRCode", "", RegexOptions.IgnoreCase);

            var mesas = db.CONFIG.ListarMesasOuComandas(db.PEDIDOS, db.MESACOMANDABLOQUEADA);

            ViewBag.Url = url;

            return View(mesas);
        }

        public ActionResult GetQRCode(string url)
        {
            QRCodeGenerator qrGenerator = new QRCodeGenerator();

            // ECC level Q lets the code be read with roughly a quarter of its codewords damaged.
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode = new QRCode(qrCodeData);

            using (MemoryStream ms = new MemoryStream())
            {
                // GetGraphic(20) draws each module as a 20-pixel square; ToArray copies the bytes
                // before the stream is disposed.
                qrCode.GetGraphic(20).Save(ms, ImageFormat.Png);
                return File(ms.ToArray(), "image/png");
            }
        }

        [AllowAnonymous]
        public ActionResult Config()
        {
            // Both Config actions return 403 to non-local requests before reading or writing any
            // configuration.
            if (!Request.IsLocal)
                return new HttpStatusCodeResult(HttpStatusCode.Forbidden);

            return View(CriarModelComConfiguracaoAtual());
        }

        [AllowAnonymous]
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Config(ConfiguracaoConexaoViewModel model)
        {
            if (!Request.IsLocal)
                return new HttpStatusCodeResult(HttpStatusCode.Forbidden);

            if (!ModelState.IsValid)
            {
                return View(model);
            }

            var configuracao = new ConexaoConfig
            {
                Server = model.Server,
                Database = model.Database,
                Instance = string.IsNullOrWhiteSpace(model.Instance) ? "Default" : model.Instance,
                UsePool = model.UsePool
            };

            // Testa antes de sobrescrever o arquivo: se a nova configuração estiver errada,
            // a aplicação atual continua funcionando como estava.
            if (!TestarConexao(configuracao, out var mensagemErro))
            {
                Danger("Não foi possível conectar com os dados informados: " + mensagemErro);
                return View(model);
            }

            // The file is written only after the test has passed, and failing to write it leaves
            // the running configuration untouched.
            if (!ConfiguracaoConexao.RegravarFbConfig(configuracao))
            {
                Danger("A conexão funcionou, mas não foi possível gravar o arquivo " + FbConfigMobile.Path +
                    ". Verifique as permissões da pasta.");
                return View(model);
            }

            // UnloadAppDomain makes ASP.NET restart the application, so later requests start from
            // fresh application state.
            ConfiguracaoConexao.Aplicar(configuracao);
            HttpRuntime.UnloadAppDomain();

            return RedirectToAction("Index", "Home");
        }

        private static ConfiguracaoConexaoViewModel CriarModelComConfiguracaoAtual()
        {
            // Prefers the in-memory configuration and falls back to reading the file; if neither
            // exists, the form starts empty.
            var atual = ConfiguracaoConexao.Atual ?? ConfiguracaoConexao.LerFbConfig().Configuracao;

            if (atual == null)
                return new ConfiguracaoConexaoViewModel();

            return new ConfiguracaoConexaoViewModel
            {
                Server = atual.Server,
                Database = atual.Database,
                Instance = atual.Instance,
                UsePool = atual.UsePool
            };
        }

        /// <summary>
        /// Returns true only when a connection string can be built and CONFIG has at least one row;
        /// mensagemErro is null on success, and any exception becomes its innermost message.
        /// </summary>
        private static bool TestarConexao(ConexaoConfig configuracao, out string mensagemErro)
        {
            try
            {
                var connectionString = ConfiguracaoConexao.MontarConnString(configuracao);
                // A null result means MontarConnString did not accept the instance name.
                if (connectionString == null)
                {
                    mensagemErro = "a instância '" + configuracao.Instance + "' não é reconhecida.";
                    return false;
                }

                using (var context = new ConsumerContext(connectionString))
                {
                    var possuiConfiguracao = context.CONFIG.FirstOrDefault() != null;
                    mensagemErro = possuiConfiguracao
                        ? null
                        : "o banco respondeu, porém sem dados de configuração do Consumer.";
                    return possuiConfiguracao;
                }
            }
            catch (Exception ex)
            {
                mensagemErro = ex.GetInnerMostExceptionMessage();
                return false;
            }
        }

        [AllowAnonymous]
        public string Version()
        {
            // ApplicationInstance's runtime type derives from the application's global class, so
            // BaseType points at the assembly whose version is reported.
            return System.Reflection.Assembly.GetAssembly(HttpContext.ApplicationInstance.GetType().BaseType).GetName().Version.ToString();
        }

        [AllowAnonymous]
        public ActionResult ConfigPaymentAvailableLIO(string paymentAvailable)
        {
            // The raw value is stored in a cookie with no expiry, which browsers keep only for the
            // session.
            Response.Cookies.Add(new HttpCookie("PaymentMethodsLIO", paymentAvailable));
            return RedirectToAction("Index", "Home", new { area = "Comanda" });
        }
    }
}
