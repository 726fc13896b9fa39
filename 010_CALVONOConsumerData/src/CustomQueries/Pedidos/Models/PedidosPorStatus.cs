/*
 * Order count and total value grouped by a status text.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class PedidosPorStatus
    {
        public string Status { get; set; }
        public int Qtd { get; set; }
        public decimal Valor { get; set; }
    }
}
