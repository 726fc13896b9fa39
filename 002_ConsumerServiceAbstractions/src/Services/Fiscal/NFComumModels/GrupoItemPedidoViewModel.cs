/*
 * Groups an order item with its child items, each described by its code and two flags.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Fiscal.NFComumModels
{
    public class ElementoItemPedidoViewModel
    {
        /// <summary>
        /// Código do produto original
        /// </summary>
        public int CodigoItemPedido { get; set; }
        public bool EmiteNotaFiscal { get; set; }
        public bool ConsideraFilhos { get; set; }
    }

    public class GrupoItemPedidoViewModel
    {
        public ElementoItemPedidoViewModel Elemento { get; set; }
        /// <summary>
        /// Starts as an empty list, so a group built without arguments never has a null Filhos; the
        /// two-argument constructor stores the given list reference as-is, even null.
        /// </summary>
        public List<ElementoItemPedidoViewModel> Filhos { get; set; } = new List<ElementoItemPedidoViewModel>();

        public GrupoItemPedidoViewModel()
        { }

        public GrupoItemPedidoViewModel(ElementoItemPedidoViewModel elto, List<ElementoItemPedidoViewModel> filhos)
        {
            Elemento = elto;
            Filhos = filhos;
        }
    }
}
