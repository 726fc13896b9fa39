/*
 * Serves the SmartDeliveryV2 routes screen to the SmartDelivery role. GetGroups awaits the
 * service's group list and converts it to SdRotaGroupViewModel inside a ListResponse. UndoGroup
 * and SaiuParaEntrega are POST actions that forward one id plus the current user's CodigoUsuario
 * to the service. They return its success flag, error message and model as JSON.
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
    public class RotasController : BaseController
    {
        public ActionResult Index()
        {
            return PartialView();
        }
        public async Task<JsonResult> GetGroups()
        {
            var result = await AppFacade.CriarServiceCreator().CriarSmartDeliveryV2Service().ListarGrupos();
            var response = new ListResponse<SdRotaGroupViewModel>();

            if (result.Success)
            {
                response.Model = SdRotaGroupViewModel.ConvertFromList(result.Model);
                response.Success = true;
            }
            else
            {
                response.Success = false;
                // On failure Model is left unset, and the service error is appended after a fixed
                // prefix.
                response.ErrorMessage = "Não foi possível obter as rotas: " + result.ErrorMessage;
            }

            // AllowGet lets a GET request receive this JSON, which MVC blocks by default.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<JsonResult> UndoGroup(int orderId)
        {
            // DesagruparPedido takes an order id, and the result's model is returned to the client
            // as groupId.
            var result = await AppFacade.CriarServiceCreator().CriarSmartDeliveryV2Service().DesagruparPedido(orderId, CurrentUserComanda.CodigoUsuario);

            return Json(new
            {
                success = result.Success,
                errorMessage = result.ErrorMessage,
                groupId = result.Model
            });
        }

        [HttpPost]
        public JsonResult SaiuParaEntrega(int groupId, bool confirmarNaoProntos = false)
        {
            // Unlike the other service calls in this controller, this one runs synchronously.
            var result = AppFacade.CriarServiceCreator().CriarSmartDeliveryV2Service().SaiuParaEntregaGrupo(groupId, confirmarNaoProntos, CurrentUserComanda.CodigoUsuario);

            return Json(new
            {
                success = result.Success,
                errorMessage = result.ErrorMessage,
                notReadyInformation = result.Model
            });
        }
    }
}
