/*
 * Pairs an order entity with its payments view model for a details screen, with both captions read
 * from PedidoDetailsViewModelRes.
 */
using CALVONO.Consumer.Data.Entities;
using Consumer.Resources.Mobile.Comanda;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public class PedidoDetailsViewModel
    {
        [Display(Name = "Pedido", ResourceType = typeof(PedidoDetailsViewModelRes))]
        public PEDIDOS Pedido { get; set; }

        [Display(Name = "Pagamentos", ResourceType = typeof(PedidoDetailsViewModelRes))]
        public PagamentosViewModel Pagamentos { get; set; }
    }
}
