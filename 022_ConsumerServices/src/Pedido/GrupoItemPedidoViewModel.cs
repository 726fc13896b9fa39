/*
 * Groups one order item with a list of child items, so each instance holds one parent and its
 * children.
 */
using System.Collections.Generic;

namespace Consumer.Services.Pedido
{
    public class GrupoItemPedidoViewModel
    {
        public ElementoItemPedidoViewModel Elemento { get; set; }

        /// <summary>
        /// Starts as an empty list, so a group built with the parameterless constructor has no null
        /// Filhos.
        /// </summary>
        public List<ElementoItemPedidoViewModel> Filhos { get; set; } = new List<ElementoItemPedidoViewModel>();

        public GrupoItemPedidoViewModel() { }

        public GrupoItemPedidoViewModel(ElementoItemPedidoViewModel elto, List<ElementoItemPedidoViewModel> filhos)
        {
            this.Elemento = elto;
            // Stores the caller's list reference, so a null argument leaves Filhos null.
            this.Filhos = filhos;
        }
    }
}
