/*
 * Carries one order item's code and two boolean flags; only code in this assembly can set the
 * second flag.
 */
using Consumer.CommonObjects;

namespace Consumer.Services.Pedido
{
    public class ElementoItemPedidoViewModel
    {
        public int CodigoItemPedido { get; set; }

        public bool EmiteNotaFiscal { get; set; }

        public bool ConsideraFilhos { get; internal set; }
    }
}
