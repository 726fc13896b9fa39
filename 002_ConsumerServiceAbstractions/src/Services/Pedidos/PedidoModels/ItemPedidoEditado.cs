/*
 * Describes an edited order item: its code, a list of change-log lines (null unless set) and a
 * removed flag.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class ItemPedidoEditado
    {
        public int CodigoItem { get; set; }
        public List<string> LogAlteracoes { get; set; }
        public bool Removido { get; set; }
    }
}
