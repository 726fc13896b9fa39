/*
 * Counts of items and orders, with an integer average of items per order.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class ItensPorPedido
    {
        public int QtdeItens { get; set; }
        public int QtdePedidos { get; set; }
        public int MediaItensPed { get; set; }
    }
}
