/*
 * Serves the Smart Delivery v2 screen and its JSON endpoints. Index reads the network-wide
 * SdVersaoAtiva parameter from the CONFIGURACAO table and sends the user to the v1 screen unless
 * it says "v2". UsarV1 and UsarV2 rewrite that parameter, and only an active administrator may do
 * so. Settings reads and saves the v2 configuration through SdConfigurarV2Service, and QrCode
 * renders text as a PNG. Deliverymen merges courier positions from the external API with local
 * contact rows, and GetOrder and GetOrderItens wrap service results in response objects the client
 * can read.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Consumer.CommonObjects.Responses;
using Consumer.Services.Config;
using Consumer.Services.SmartDeliveryV2;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using EntregadorApi;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel;
using CALVONO.Consumer.Mobile.App_Code;
using CALVONO.Consumer.Mobile.Controllers;
using CALVONO.Consumer.Mobile.Helpers;
using ApiClient.Abstractions.Entregador;
using QRCoder;
using System.IO;
using System.Drawing.Imaging;
using Consumer.Logs.Observability;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.Controllers
{
    /// <summary>
    /// Every action needs the SmartDelivery role, and the version switches also check the database
    /// for an active administrator.
    /// </summary>
    [Authorize(Roles = "SmartDelivery")]
    public class AppController : BaseController
    {
        /// <summary>Chave do TempData do aviso exibido na tela.</summary>
        public const string ChaveAvisoTela = "SdAvisoTela";

        /// <summary>
        /// UsarV1 and UsarV2 both use this warning. It is kept in TempData under ChaveAvisoTela so
        /// it survives the redirect and can be shown on the screen the user returns to.
        /// </summary>
        private const string MensagemTrocaVersaoSemAdmin =
            "A troca de versão do Smart Delivery vale para todas as estações e exige um usuário administrador.";

        /// <summary>
        /// Executa "Index".
        /// </summary>
        public ActionResult Index()
        {
            // The origin is stored before the version check, so it is kept even when the request
            // is then redirected to v1.
            TelemetriaSmartDelivery.LembrarOrigem(HttpContext, Request.QueryString["origem"]);

            // Any value other than "v2" redirects, including the "v1" fallback. Access is recorded
            // only when the v2 view is actually rendered.
            if (ObterVersaoAtivaInterna() != "v2")
            {
                return Redirect("/smartdelivery");
            }

            TelemetriaSmartDelivery.RegistrarAcesso(HttpContext, CurrentUserComanda, "v2");
            return View();
        }

        /// <summary>
        /// Retorna a versão ativa do SmartDelivery.
        /// </summary>
        public JsonResult VersaoAtiva()
        {
            // Returns the raw stored version string, or "v1" when none is set. GET is allowed so
            // the client can poll it.
            return Json(ObterVersaoAtivaInterna(), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Ativa o SmartDelivery v2 para a rede inteira e esta tela passa a ser o
        /// default.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UsarV2()
        {
            // A non-administrator goes back to the v1 screen with the warning, and the
            // configuration is not touched.
            if (!UsuarioAdministradorAtivo())
            {
                TempData[ChaveAvisoTela] = MensagemTrocaVersaoSemAdmin;
                return Redirect("/smartdelivery");
            }

            // This parameter is shared by the whole network, so from now on every station's Index
            // follows it.
            AlterarVersaoAtiva("v2");
            return Redirect("/smartdeliveryv2");
        }

        /// <summary>
        /// Ativa o SmartDelivery v1 para a rede inteira e volta para lá.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UsarV1()
        {
            // Mirrors UsarV2: a non-administrator stays on the v2 screen and nothing is changed.
            if (!UsuarioAdministradorAtivo())
            {
                TempData[ChaveAvisoTela] = MensagemTrocaVersaoSemAdmin;
                return Redirect("/smartdeliveryv2");
            }

            AlterarVersaoAtiva("v1");
            return Redirect("/smartdelivery");
        }

        /// <summary>
        /// True only if the current user's row has ATIVO "S" and TIPO "Administrador". An inactive
        /// or missing user gives false.
        /// </summary>
        private bool UsuarioAdministradorAtivo()
        {
            int codigoUsuario = CurrentUserComanda.CodigoUsuario;
            return db.USUARIOS.Any(u => u.CODIGO == codigoUsuario
                                        && u.ATIVO == "S"
                                        && u.TIPO == "Administrador");
        }

        private string ObterVersaoAtivaInterna()
        {
            var servicoConfig = new ConfiguracaoService(null, db);
            // A null Model falls back to "v1", so the v1 screen is the default until an
            // administrator switches.
            return servicoConfig
                       .RetornarConfiguracao<string>(ParametrosEnum.SdVersaoAtiva)
                       .Model ?? "v1";
        }

        private void AlterarVersaoAtiva(string versao)
        {
            ParametrosEnum param = ParametrosEnum.SdVersaoAtiva;

            // The row is found by parameter name. SingleOrDefault throws if more than one row has
            // the same name.
            CONFIGURACAO cfg = db
                .CONFIGURACAO
                .SingleOrDefault(c => c.PARAMETRO == param.Parametro);
            // The first switch creates the row from the enum's metadata. For example, if Tipo
            // prints as "System.String", TIPO is stored as "string".
            if (cfg is null)
            {
                cfg = new CONFIGURACAO
                {
                    PARAMETRO = param.Parametro,
                    GRUPO = param.Grupo,
                    DESCRICAO = param.Descricao,
                    TIPO = param.Tipo.ToString().Replace("System.", "").ToLower(),
                    DATAINSERT = System.DateTime.Now
                };
                db.CONFIGURACAO.Add(cfg);
            }
            // VALOR and DATAUPDATE are set on both new and existing rows, while DATAINSERT is set
            // only when the row is created.
            cfg.VALOR = versao;
            cfg.DATAUPDATE = System.DateTime.Now;
            // The log entry is written only after SaveChanges returns. The null-conditional call
            // skips logging when no logger is set.
            db.SaveChanges();
            LoggingMobile.SmartDeliveryLogger?.WriteInfo(
                $"Versão ativa do Smart Delivery alterada para {versao}",
                CurrentUserComanda.CodigoUsuarioAndLogin);
        }

        /// <summary>
        /// Retorna as configurações em JSON (asJson=true) ou devolve um partial
        /// com os controles renderizados (asJson=false).
        /// </summary>
        public ActionResult Settings(bool asJson = false)
        {
            var sds = new SdConfigurarV2Service(null, db);
            var response = new SingleResponse<SdSettingsViewModel>();
            SingleResponse<global::Consumer.Services.SmartDeliveryV2.Models.SdSettingsResponse> settings = sds.ObterConfiguracoes();

            // The fields are copied one by one from the service model. On failure Model stays
            // unset and the service error is prefixed.
            if (settings.Success)
            {
                response.Model = new SdSettingsViewModel
                {
                    Ativo = settings.Model.Ativo,
                    AutoAgrupamentoAposSelecionar = settings.Model.AutoAgrupamentoAposSelecionar,
                    TempoLimiteEmMinutos = settings.Model.TempoLimiteEmMinutos,
                    PontoCentral = settings.Model.PontoCentral,
                    TempoAtualizacaoEmSegundos = settings.Model.TempoAtualizacaoEmSegundos,
                    PinSize = settings.Model.PinSize,
                    MomentoImpressao = settings.Model.MomentoImpressao,
                    RotaProvider = settings.Model.RotaProvider,
                    AgruparSomenteProntos = settings.Model.AgruparSomenteProntos,
                    GrupoSugerirPor = settings.Model.GrupoSugerirPor,
                    GrupoDistanciaMaximaEmMetros = settings.Model.GrupoDistanciaMaximaEmMetros,
                    GrupoDistanciaUnificarEmMetros = settings.Model.GrupoDistanciaUnificarEmMetros,
                    GrupoQtdPedidosPadrao = settings.Model.GrupoQtdPedidosPadrao
                };
                response.Success = true;
            }
            else
            {
                response.Success = false;
                response.ErrorMessage = $"Não foi possível carregar as configurações: {settings.ErrorMessage}";
            }

            // When a partial is asked for but loading fails, JSON is returned instead, so the
            // caller must handle both HTML and JSON.
            if (asJson)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            else
            {
                if (response.Success)
                {
                    return PartialView("_ModalSettings", response.Model);
                }
                else
                {
                    return Json(response, JsonRequestBehavior.AllowGet);
                }
            }
        }

        /// <summary>
        /// Executa "Settings".
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Settings(SdSettingsViewModel model)
        {
            try
            {
                // When the feature or auto-grouping is off, validation errors on
                // AutoAgrupamentoAposSelecionar are dropped, because that value is replaced with 0
                // below.
                if (!model.Ativo || !model.AutoAgrupamentoAtivo)
                {
                    ModelState["AutoAgrupamentoAposSelecionar"]?.Errors.Clear();
                }

                if (!ModelState.IsValid)
                {
                    // All remaining errors are joined with newlines, and blank ones become a
                    // generic text. For example, "Campo inválido" plus a blank error gives "Campo
                    // inválido\nVerifique os valores informados.".
                    var erroMsg = string.Join("\n", ModelState.Values.SelectMany(v => v.Errors).Select(e =>
                        string.IsNullOrWhiteSpace(e.ErrorMessage) ? "Verifique os valores informados." : e.ErrorMessage));
                    return Json(new { success = false, error = erroMsg });
                }

                // Unlike the read path, saving passes a logger and the user's code and login to
                // the service.
                var sds = new SdConfigurarV2Service(LoggingMobile.SmartDeliveryLogger, db);
                var response = await sds.SalvarConfiguracoes(new global::Consumer.Services.SmartDeliveryV2.Models.SdSettingsResponse
                    {
                        Ativo = model.Ativo,
                        AutoAgrupamentoAposSelecionar = model.AutoAgrupamentoAtivo
                            ? model.AutoAgrupamentoAposSelecionar
                            : 0,
                        TempoLimiteEmMinutos = model.TempoLimiteEmMinutos,
                        TempoAtualizacaoEmSegundos = model.TempoAtualizacaoEmSegundos,
                        PinSize = model.PinSize,
                        MomentoImpressao = model.MomentoImpressao,
                        RotaProvider = model.RotaProvider,
                        AgruparSomenteProntos = model.AgruparSomenteProntos,
                        GrupoSugerirPor = model.GrupoSugerirPor,
                        GrupoDistanciaMaximaEmMetros = model.GrupoDistanciaMaximaEmMetros,
                        GrupoDistanciaUnificarEmMetros = model.GrupoDistanciaUnificarEmMetros,
                        GrupoQtdPedidosPadrao = model.GrupoQtdPedidosPadrao
                    }, CurrentUserComanda.CodigoUsuarioAndLogin);

                // The service result is passed back as lowercase success and error fields, which
                // matches the validation reply above.
                return Json(new { success = response.Success, error = response.ErrorMessage });
            }
            catch (System.Exception ex)
            {
                // Any exception becomes a JSON failure carrying the exception message, and nothing
                // is logged here.
                return Json(new { success = false, error = ex.Message });
            }
        }

        /// <summary>
        /// Used as the token callback for EntregadorApiManager in Deliverymen. It gets a refreshed
        /// access token through the auth service.
        /// </summary>
        private static async Task<string> ObterTokenConsumerAsync()
        {
            var authResponse = await AppFacade.CriarServiceCreator().CriarAuthService().GetRefreshedAccessTokenAsync();

            // The response is checked with ThrowWhenFalse before its Model is returned as the
            // token.
            authResponse.ThrowWhenFalse();

            return authResponse.Model;
        }

        public ActionResult QrCode(string text)
        {
            // Empty text or text over 2048 characters gets a 400 before any QR code is built.
            if (string.IsNullOrEmpty(text) || text.Length > 2048)
            {
                return new HttpStatusCodeResult(400);
            }

            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
            {
                // Error correction level M is used for the QR code.
                using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M))
                {
                    using (QRCode qrCode = new QRCode(qrCodeData))
                    {
                        // Each QR module is drawn as 8 by 8 pixels.
                        using (var bitmap = qrCode.GetGraphic(8))
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                bitmap.Save(ms, ImageFormat.Png);
                                // ToArray copies the PNG bytes out of the stream, so the result is
                                // still valid after the using blocks dispose it.
                                return File(ms.ToArray(), "image/png");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Executa "Deliverymen".
        /// </summary>
        public async Task<JsonResult> Deliverymen()
        {
            try
            {
                // Each request builds its own API client, and ObterTokenConsumerAsync supplies the
                // token.
                var apiManager = new EntregadorApiManager(LoggingMobile.SmartDeliveryLogger)
                {
                    GetAccessTokenCallback = ObterTokenConsumerAsync
                };
                var apiOperacoes = new EntregadorOperacoes(LoggingMobile.SmartDeliveryLogger, apiManager);
                var response = await apiOperacoes.ObterPosicaoTodosEntregadoresAsync();

                if (!response.Success)
                {
                    return Json(new { success = false, error = response.ErrorMessage }, JsonRequestBehavior.AllowGet);
                }

                // Duplicate courier ids are removed so the contact lookup below runs as a single
                // query with one Contains list.
                var ids = response.Model.Select(t => t.DeliverymanId).Distinct().ToList();

                // Only contacts that are not deleted are used. ToList runs the query, and the
                // in-memory GroupBy keeps the first row per IDENTIFICADORAPP so duplicates cannot
                // make ToDictionary throw.
                var contatos =
                    db.ENTREGADOR
                        .Where(r => r.IDENTIFICADORAPP != null
                                    && ids.Contains(r.IDENTIFICADORAPP)
                                    && r.CONTATOS.DATADELETE == null)
                        .Select(r => new { r.IDENTIFICADORAPP, r.CONTATOS.NOME, r.CONTATOS.FONEPRINCIPAL, r.CONTATOS.FONECELULAR })
                        .ToList()
                        .GroupBy(r => r.IDENTIFICADORAPP)
                        .ToDictionary(g => g.Key, g => g.First());

                var trackings = response.Model.Select(t =>
                {
                    string nomeContato = null, telefoneContato = null;
                    // A position with no id, or with no matching contact, keeps a null name and a
                    // null phone.
                    if (t.DeliverymanId != null && contatos.TryGetValue(t.DeliverymanId, out var d))
                    {
                        // Only the first word of the name is sent, so "Ana Maria Souza" becomes
                        // "Ana".
                        nomeContato = d.NOME?.Split(' ').FirstOrDefault();
                        // The main phone is used when present, otherwise the mobile number.
                        telefoneContato = d.FONEPRINCIPAL.ToStringOrNull() ?? d.FONECELULAR.ToStringOrNull();
                    }

                    // A missing timestamp counts as recent. Otherwise the position is recent if it
                    // is at most 6 hours old in local time: last update 03:00 and now 08:30 gives
                    // 5.5 hours, so true; now 09:30 gives 6.5 hours, so false.
                    bool posicaoRecente = !t.LastUpdate.HasValue || (System.DateTime.Now - t.LastUpdate.Value.ToLocalTime()).TotalHours <= 6;

                    return new
                    {
                        deliverymanId = t.DeliverymanId,
                        nome = nomeContato,
                        telefone = telefoneContato,
                        posicaoRecente,
                        latitude = t.Latitude,
                        longitude = t.Longitude,
                        lastUpdate = t.LastUpdate
                    };
                }).ToList();

                return Json(new { success = true, data = trackings }, JsonRequestBehavior.AllowGet);
            }
            catch (System.Exception ex)
            {
                // The exception goes to both the Smart Delivery log and observability, while the
                // client only gets a generic message.
                LoggingMobile.SmartDeliveryLogger?.WriteException(ex);

                CustomObservability.LogException(ex, "SmartDeliveryV2.AppController.Deliverymen");

                return Json(new { success = false, error = "Não foi possível obter a posição dos entregadores." }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Executa "GetOrder".
        /// </summary>
        public async Task<JsonResult> GetOrder(int id)
        {
            // The order detail comes from the facade's Smart Delivery v2 service, not from the
            // controller's db.
            var sds = AppFacade.CriarServiceCreator().CriarSmartDeliveryV2Service();
            var response = await sds.ObterPedidoDetalhe(id);
            var serviceResponse = new SingleResponse<SdOrderDetailViewModel>();

            if (response.Success)
            {
                // On success the service model is converted to the view model. On failure Model
                // stays unset and the service error is prefixed.
                serviceResponse.Model = SdOrderDetailViewModel.ConvertFrom(response.Model);
                serviceResponse.Success = true;
            }
            else
            {
                serviceResponse.Success = false;
                serviceResponse.ErrorMessage = $"Não foi possível carregar o pedido: {response.ErrorMessage}";
            }

            return Json(serviceResponse, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Executa "GetOrderItens".
        /// </summary>
        public async Task<JsonResult> GetOrderItens(int id)
        {
            var sds = AppFacade.CriarServiceCreator().CriarSmartDeliveryV2Service();
            var response = await sds.ObterPedidoDetalheItens(id);
            var lista = new ListResponse<SdOrderDetailItemViewModel>();

            if (response.Success)
            {
                // On success the item list is converted in one call. On failure the list model
                // stays unset and the error is prefixed.
                lista.Model = SdOrderDetailItemViewModel.ConvertFromList(response.Model);
                lista.Success = true;
            }
            else
            {
                lista.Success = false;
                lista.ErrorMessage = $"Não foi possível carregar os itens do pedido: {response.ErrorMessage}";
            }

            return Json(lista, JsonRequestBehavior.AllowGet);
        }

    }
}
