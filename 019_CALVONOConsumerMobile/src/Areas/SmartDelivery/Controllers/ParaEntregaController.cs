/*
 * Backs the "to deliver" tab of the SmartDelivery screen. Index returns the tab's partial markup,
 * and GetOrders returns the grouped orders as JSON in the Success/ErrorMessage/Model shape.
 */
using Consumer.CommonObjects.Responses;
using CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel;
using CALVONO.Consumer.Mobile.Controllers;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.Controllers
{
    [Authorize(Roles = "SmartDelivery")]
    public class ParaEntregaController : Controller
    {
        public ActionResult Index()
        {
            return PartialView();
        }

        /// <summary>
        /// Lists order groups ready for delivery from the facade service and maps them with
        /// SdToDeliveryGroupViewModel.ConvertFromList.
        /// </summary>
        public async Task<JsonResult> GetOrders()
        {
            var service = App_Code.AppFacade.CriarServiceCreator().CriarSmartDeliveryService();
            var result = await service.ListarPedidosParaEntrega();

            var response = new ListResponse<SdToDeliveryGroupViewModel>();

            if (result.Success)
            {
                response.Model = SdToDeliveryGroupViewModel.ConvertFromList(result.Model);
                response.Success = true;
            }
            else
            {
                response.Success = false;
                response.ErrorMessage = "Não foi possível obter pedidos Para Entrega: " + result.ErrorMessage;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
