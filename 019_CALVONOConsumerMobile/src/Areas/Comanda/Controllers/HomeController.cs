using System.Linq;
using System.Web.Mvc;
using Consumer.Resources.Mobile.Comanda.Controllers;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Mobile.App_Code;
using CALVONO.Consumer.Mobile.Areas.Comanda.Models;
using CALVONO.Consumer.Mobile.Controllers;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Controllers
{
    /// <summary>
    /// The waiter's start page (tables and tabs), the open order of a table and its payment page.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    [Authorize(Roles = "ComandaMobile")]
    public class HomeController : BaseController
    {
        /// <summary>
        /// Every table or tab with its open order, if any, and the order still pending in the session.
        /// </summary>
        public ActionResult Index()
        {
            ViewBag.PedidoPendente = Session["PedidoModel"] as PedidoMobileModel;
            ViewBag.MesaOuComanda = db.CONFIG.Select(c => c.MESAOUCOMANDA).FirstOrDefault();

            var mesas = db.CONFIG.ListarMesasOuComandas(db.PEDIDOS, db.MESACOMANDABLOQUEADA);

            return View(mesas);
        }

        /// <summary>
        /// The open order of a table or tab, found by its number as the start page finds it.
        /// </summary>
        public ActionResult Details(int numero)
        {
            var pedido = db.PEDIDOS.ListarMesasOuComandasAbertos()
                .FirstOrDefault(p => p.NUMERO == numero || p.PEDIDOMESAS.Any(pm => pm.NUMERO == numero));

            if (pedido == null)
            {
                Warning(HomeControllerRes.ErroLocalizarOPedido, true, 5000);
                return RedirectToAction("Index");
            }

            return View(new PedidoDetailsViewModel { Pedido = pedido, Pagamentos = new PagamentosViewModel() });
        }

        /// <summary>
        /// Totals, payments made and the payment forms of an order. The summary comes even when the
        /// order is already fully paid.
        /// </summary>
        public ActionResult Pagamento(int codigoPedido)
        {
            var factory = AppFacade.CriarServiceFactory();
            var vendaHubService = factory.CriarVendaHubService();

            var resumo = vendaHubService.ResumirPagamento(codigoPedido);
            if (resumo.Model == null)
            {
                Warning(resumo.Message ?? HomeControllerRes.ErroLocalizarOPedido, true, 5000);
                return RedirectToAction("Index");
            }

            var pagamentos = vendaHubService.ListarPagamentos(codigoPedido, true);
            var formas = factory.CriarFormaPagamentoService().Listar();
            var numero = vendaHubService.SelecionarNumero(codigoPedido);

            ViewBag.CodigoPedido = codigoPedido;
            ViewBag.Numero = numero.Success ? numero.Model.Numero : null;
            ViewBag.Pagamentos = pagamentos.Success ? pagamentos.Model.ToList() : null;
            ViewBag.FormasPagamento = formas.Success ? formas.Model.ToList() : null;

            return View(resumo.Model);
        }
    }
}
