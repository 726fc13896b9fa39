/*
 * Backs the "to produce" tab of the SmartDelivery screen. GetOrders lists orders waiting for
 * production. DoGroup manually groups the selected orders, either into a new group or into an
 * existing one.
 */
using Consumer.CommonObjects.Responses;
using CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel;
using CALVONO.Consumer.Mobile.Controllers;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.Controllers
{
    [Authorize(Roles = "SmartDelivery")]
    public class ParaProduzirController : BaseController
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        public JsonResult GetOrders()
        {
            var service = App_Code.AppFacade.CriarServiceCreator().CriarSmartDeliveryService();
            // This call is synchronous and passes null as its only argument, unlike the awaited
            // calls in the sibling controllers.
            var result = service.ListarPedidosParaProduzir(null);

            var response = new ListResponse<SdToProduceViewModel>();

            if (result.Success)
            {
                response.Model = SdToProduceViewModel.ConvertFromList(result.Model);
                response.Success = true;
            }
            else
            {
                response.Success = false;
                response.ErrorMessage = "Não foi possível obter pedidos Para Produzir: " + result.ErrorMessage;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<JsonResult> DoGroup(SdDoGroupViewModel model)
        {
            var service = App_Code.AppFacade.CriarServiceCreator().CriarSmartDeliveryService();
            // The selected orders, the current user's code and an optional existing group id go to
            // the service; the group id chooses between adding to a group and creating one.
            var result = await service.AgruparPedidosManual(model.Selecteds, CurrentUserComanda.CodigoUsuario, model.ExistingGroupId);

            // The service result is serialized as is, without the SingleResponse wrapping, so the
            // client reads the service's own fields; being POST-only, it needs no AllowGet.
            return Json(result);
        }
    }
}
