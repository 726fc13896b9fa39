/*
 * Exposes MVC actions that return JSON: a fixed label, the item structure of an order loaded
 * through PedidoBridge, and the receipt text that GerenciadorCupomV2 builds for an order. Both
 * order actions take the order code as a string and run int.Parse on it, so a null or non-numeric
 * code throws. Only GetPrintText catches that, and it answers with the error message instead.
 */
using Consumer.Impressao;
using Consumer.Impressao.Services;
using Consumer.Services.V20.Pedidos;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Consumer.Mobile.App_Code;
using CALVONO.Consumer.Mobile.Areas.Comanda.Services;
using System;
using System.Web.Mvc;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Controllers
{
    public class SmartPosController : Controller
    {
        public ActionResult Index()
        {
            return Json("SmartPOS");
        }

        public ActionResult GetOrderItems(string codigoPedido)
        {
            var listaItens = (ListaEstrutura)Session["ListaItens"];
            var pedidoBridge = new PedidoBridge();

            var pedidoItens = pedidoBridge.ListarEstrutura(int.Parse(codigoPedido));
            pedidoItens.ThrowWhenFalse();

            listaItens = new ListaEstrutura();
            listaItens.Load(pedidoItens.Model);

            // AllowGet is required for MVC to send JSON in reply to a GET request; without it such
            // requests fail.
            return Json(listaItens, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetPrintText(string codigoPedido)
        {
            try
            {
                IGerenciadorCupomV2 gerenciador = new GerenciadorCupomV2();
                var cupomSettings = gerenciador.CriarCupomSettings();
                var resumoContaParam = gerenciador.CriarResumoContaParam();

                // The settings and account parameters must exist before the receipt is assembled,
                // and the text manager is built only from the assembled receipt.
                var cupom = gerenciador.CriarCupomConta(cupomSettings);
                cupom.MontarCupom(int.Parse(codigoPedido), resumoContaParam);

                var gerenciadorTexto = gerenciador.CriarGerenciadorConteudoTexto(cupom, true);

                var texto = gerenciadorTexto.ConteudoTexto.ToString();

                return Json(texto, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Json returns a normal response here, so callers tell success from failure by its
                // shape: a plain string on success, or an object with Message on failure.
                return Json(new { Message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
    }
}
