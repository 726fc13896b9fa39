/*
 * Serves the v1 SmartDelivery screen to users in the SmartDelivery role, and sends them to the v2
 * app when configuration selects it. Index records the visit and renders the page with the map
 * key. Settings reads and saves the dispatch configuration. The order actions return one order's
 * detail or its items as JSON. Each action builds its service per request, from the inherited db
 * context or from the app facade. Every JSON result wraps the service outcome as Success,
 * ErrorMessage and Model, so the client branches on Success and shows the message on failure.
 */
using Consumer.CommonObjects.Responses;
using Consumer.Services.Config;
using Consumer.Services.SmartDelivery;
using CALVONO.Common;
using CALVONO.Consumer.Data.Enumeradores;
using CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel;
using CALVONO.Consumer.Mobile.Controllers;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.Controllers
{
    [Authorize(Roles = "SmartDelivery")]
    public class AppController : BaseController
    {
        public ActionResult Index()
        {
            // This runs before the version check, so the origem query value is passed on even for
            // requests that end in the v2 redirect.
            Helpers.TelemetriaSmartDelivery.LembrarOrigem(HttpContext, Request.QueryString["origem"]);

            var configuracaoService = new ConfiguracaoService(null, db);

            var versaoService = configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.SdVersaoAtiva);

            // Only the exact string "v2" switches to the v2 app; any other value, including null,
            // falls through to the v1 page.
            if (versaoService.Model == "v2")
            {
                return Redirect("/smartdeliveryv2");
            }

            // The map key reaches the view through ViewBag, so the page script can load the map
            // with it.
            ViewBag.ChaveLocalGoogleMapsApi = configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.ChaveLocalGoogleMapsApi).Model;

            // The access is recorded as v1 only after the redirect branch, so requests sent to v2
            // are not counted here.
            Helpers.TelemetriaSmartDelivery.RegistrarAcesso(HttpContext, CurrentUserComanda, "v1");

            return View();
        }

        /// <summary>
        /// When asJson is true the result is always JSON, success or not. Otherwise a success
        /// renders the _ModalSettings partial and a failure falls back to JSON with the error, so
        /// an HTML caller must also handle a JSON body.
        /// </summary>
        public ActionResult Settings(bool asJson = false)
        {
            var service = new SdConfigurarService(LoggingMobile.SmartDeliveryLogger, db);

            var response = new SingleResponse<SdSettingsViewModel>();

            var result = service.ObterConfiguracoes();

            if (result.Success)
            {
                // Fields are copied one to one from the service model into the view model.
                response.Model = new SdSettingsViewModel()
                {
                    Ativo = result.Model.Ativo,
                    AutoAgrupamentoAposSelecionar = result.Model.AutoAgrupamentoAposSelecionar,
                    TempoLimiteEmMinutos = result.Model.TempoLimiteEmMinutos,
                    PontoCentral = result.Model.PontoCentral,
                    TempoAtualizacaoEmSegundos = result.Model.TempoAtualizacaoEmSegundos,
                    PinSize = result.Model.PinSize,
                    GrupoSugerirPor = result.Model.GrupoSugerirPor,
                    GrupoDistanciaMaximaEmMetros = result.Model.GrupoDistanciaMaximaEmMetros,
                    GrupoDistanciaUnificarEmMetros = result.Model.GrupoDistanciaUnificarEmMetros,
                    GrupoQtdPedidosPadrao = result.Model.GrupoQtdPedidosPadrao
                };
                response.Success = true;
            }
            else
            {
                response.Success = false;
                // The service's own message is appended after the fixed prefix, so the client sees
                // both the context and the cause.
                response.ErrorMessage = "Não foi possível carregar as configurações: " + result.ErrorMessage;
            }

            if (asJson)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            if (response.Success)
            {
                return PartialView("_ModalSettings", response.Model);
            }
            else
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpPost]
        public async Task<ActionResult> Settings(SdSettingsViewModel model)
        {
            // Both switches are checked, because the count field is posted only when the feature
            // and auto-grouping are both enabled.
            if (!model.Ativo || !model.AutoAgrupamentoAtivo)
            {
                // Contornsar erro deste campos não ter sido enviado
                ModelState["AutoAgrupamentoAposSelecionar"].Errors.Clear();
            }

            // Validation is checked only after the conditional clear above, so a disabled
            // auto-grouping cannot fail the form on its own.
            if (ModelState.IsValid)
            {
                var service = new SdConfigurarService(LoggingMobile.SmartDeliveryLogger, db);

                var settings = new global::Consumer.Services.SmartDeliveryV2.Models.SdSettingsResponse()
                {
                    Ativo = model.Ativo,
                    AutoAgrupamentoAposSelecionar = model.AutoAgrupamentoAtivo ? model.AutoAgrupamentoAposSelecionar : 0,
                    TempoLimiteEmMinutos = model.TempoLimiteEmMinutos,
                    TempoAtualizacaoEmSegundos = model.TempoAtualizacaoEmSegundos,
                    PinSize = model.PinSize,
                    GrupoSugerirPor = model.GrupoSugerirPor,
                    GrupoDistanciaMaximaEmMetros = model.GrupoDistanciaMaximaEmMetros,
                    GrupoDistanciaUnificarEmMetros = model.GrupoDistanciaUnificarEmMetros,
                    GrupoQtdPedidosPadrao = model.GrupoQtdPedidosPadrao
                };

                // The current user's code and login go along with the settings to the save call.
                await service.SalvarConfiguracoes(settings, CurrentUserComanda.CodigoUsuarioAndLogin);

                return Redirect("/smartdelivery");
            }

            // On invalid input, all validation messages are joined with commas and sent back in
            // the erros query string; two errors "A" and "B" give ?erros=A,B.
            var erroMensagem = string.Join(",", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage).ToArray());

            return Redirect($"/smartdelivery?erros={erroMensagem}");
        }

        /// <summary>
        /// Fetches one order's detail by id and maps it through SdOrderDetailViewModel.ConvertFrom
        /// for the detail panel.
        /// </summary>
        public async Task<JsonResult> GetOrder(int id)
        {
            var service = App_Code.AppFacade.CriarServiceCreator().CriarSmartDeliveryService();
            var result = await service.ObterPedidoDetalhe(id);

            var response = new SingleResponse<SdOrderDetailViewModel>();

            if (result.Success)
            {
                response.Model = SdOrderDetailViewModel.ConvertFrom(result.Model);
                response.Success = true;
            }
            else
            {
                response.Success = false;
                response.ErrorMessage = "Não foi possível carregar o pedido: " + result.ErrorMessage;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same pattern as GetOrder, but returns the order's item list as a ListResponse.
        /// </summary>
        public async Task<JsonResult> GetOrderItens(int id)
        {
            var service = App_Code.AppFacade.CriarServiceCreator().CriarSmartDeliveryService();
            var result = await service.ObterPedidoDetalheItens(id);

            var response = new ListResponse<SdOrderDetailItemViewModel>();

            if (result.Success)
            {
                response.Model = SdOrderDetailItemViewModel.ConvertFromList(result.Model);
                response.Success = true;
            }
            else
            {
                response.Success = false;
                response.ErrorMessage = "Não foi possível carregar os itens do pedido: " + result.ErrorMessage;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
