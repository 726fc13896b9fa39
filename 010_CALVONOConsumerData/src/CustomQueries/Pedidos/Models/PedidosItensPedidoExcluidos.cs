/*
 * Two counts: deleted orders and deleted order items.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class PedidosItensPedidoExcluidos
    {
        public int QtdPedidosExcluidos { get; set; }
        public int QtdItensPedidoExcluidos { get; set; }
    }
}
