/*
 * Serves the SmartDeliveryV2 routing screen to the SmartDelivery role. GetOrders returns the same
 * panel order list and error text as PedidosController.GetOrders. DoGroup posts a manual grouping
 * and returns the id of the resulting group.
 */
using System.Web.Mvc;
using CALVONO.Consumer.Mobile.Controllers;
using CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.ViewModel;
using Consumer.CommonObjects.Responses;
using CALVONO.Consumer.Mobile.App_Code;
using System.Threading.Tasks;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2.Controllers
{
    [Authorize(Roles = "SmartDelivery")]
    public class RoteirizacaoController : BaseController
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
                response.ErrorMessage = "Não foi possível obter os pedidos: " + result.ErrorMessage;
            }

            // AllowGet is required because this action answers GET requests, for which MVC blocks
            // JSON by default.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<JsonResult> DoGroup(SdDoGroupViewModel model)
        {
            // Forwards Selecteds, the current user's CodigoUsuario and ExistingGroupId, which may
            // be null; the group id comes back in the result's model.
            var result = await AppFacade.CriarServiceCreator().CriarSmartDeliveryV2Service().AgruparPedidosManual(model.Selecteds, CurrentUserComanda.CodigoUsuario, model.ExistingGroupId);

            return Json(new
            {
                success = result.Success,
                errorMessage = result.ErrorMessage,
                groupId = result.Model
            });
        }
    }
}
