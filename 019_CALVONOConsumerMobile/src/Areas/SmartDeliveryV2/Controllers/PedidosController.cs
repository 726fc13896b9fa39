/*
 * Serves the SmartDeliveryV2 orders panel to users in the SmartDelivery role. Index returns the
 * partial view, GetOrders returns the panel orders as JSON, and AlterarStatus posts a status
 * change for one order. Each action builds a new SmartDeliveryV2 service through AppFacade before
 * calling it.
 */
using System.Web.Mvc;
using CALVONO.Consumer.Mobile.Controllers;
using CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel;
using Consumer.CommonObjects.Responses;
using CALVONO.Consumer.Mobile.App_Code;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.Controllers
{
    [Authorize(Roles = "SmartDelivery")]
    public class PedidosController : BaseController
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        public JsonResult GetOrders()
        {
            var result = AppFacade.CriarServiceCreator().CriarSmartDeliveryV2Service().ListarPedidosPainel();

            var response = new ListResponse<SdPainelOrderViewModel>();

            if (result.Success)
            {
                response.Model = SdPainelOrderViewModel.ConvertFromList(result.Model);
                response.Success = true;
            }
            else
            {
                response.Success = false;
                // On failure Model stays unset, and the service's message is appended after a
                // fixed prefix.
                response.ErrorMessage = "Não foi possível obter os pedidos: " + result.ErrorMessage;
            }

            // AllowGet is needed because this action has no HttpPost attribute and MVC refuses
            // JSON responses to GET requests by default.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult AlterarStatus(int orderId, string status)
        {
            // The current user's CodigoUsuario is passed along with the order id and status; only
            // success and errorMessage are returned, and any model in the result is dropped.
            var result = AppFacade.CriarServiceCreator().CriarSmartDeliveryV2Service().AlterarStatusPedido(orderId, status, CurrentUserComanda.CodigoUsuario);

            return Json(new { success = result.Success, errorMessage = result.ErrorMessage });
        }
    }
}
