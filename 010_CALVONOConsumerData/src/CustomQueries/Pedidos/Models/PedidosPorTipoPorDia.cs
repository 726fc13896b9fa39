/*
 * Value per order type for a day label held as text.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class PedidosPorTipoPorDia
    {
        public string Tipo { get; set; }
        public string diaMes { get; set; }
        public decimal Valor { get; set; }
    }
}
