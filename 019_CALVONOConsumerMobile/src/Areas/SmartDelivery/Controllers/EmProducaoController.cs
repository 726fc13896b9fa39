/*
 * Backs the "in production" tab of the SmartDelivery screen for users in the SmartDelivery role.
 * Index returns the tab's partial markup. GetOrders supplies its grouped order data as JSON.
 * UndoGroup lets the current user break an order out of its group. Services come from the app
 * facade on each call.
 */
using Consumer.CommonObjects.Responses;
using CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel;
using CALVONO.Consumer.Mobile.Controllers;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.Controllers
{
    [Authorize(Roles = "SmartDelivery")]
    public class EmProducaoController : BaseController
    {
        /// <summary>
        /// The partial has no model; its data comes from GetOrders.
        /// </summary>
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// Lists in-production order groups and maps them with
        /// SdInProductionGroupViewModel.ConvertFromList, wrapping any failure in ErrorMessage.
        /// </summary>
        public async Task<JsonResult> GetOrders()
        {
            var service = App_Code.AppFacade.CriarServiceCreator().CriarSmartDeliveryService();
            var result = await service.ListarPedidosEmProducao();

            var response = new ListResponse<SdInProductionGroupViewModel>();

            if (result.Success)
            {
                response.Model = SdInProductionGroupViewModel.ConvertFromList(result.Model);
                response.Success = true;
            }
            else
            {
                response.Success = false;
                response.ErrorMessage = "Não foi possível obter pedidos Em Produção: " + result.ErrorMessage;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<JsonResult> UndoGroup(int orderId)
        {
            var service = App_Code.AppFacade.CriarServiceCreator().CriarSmartDeliveryService();
            // The current user's code is passed with the order id.
            var result = await service.DesagruparPedido(orderId, CurrentUserComanda.CodigoUsuario);

            var response = new SingleResponse<int>();

            if (result.Success)
            {
                response.Model = result.Model;
                response.Success = true;
            }
            else
            {
                response.Success = false;
                response.ErrorMessage = "Não foi possível desfazer o agrupamento: " + result.ErrorMessage;
            }

            // The result is flattened into an anonymous object with IsSucess, ErrorMessage and
            // orderId instead of the response type itself; on failure orderId is the default 0.
            return Json(new { IsSucess = response.Success, ErrorMessage = response.ErrorMessage, orderId = response.Model });
        }
    }
}
