/*
 * Order count and total value grouped by order type.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class PedidosPorTipo
    {
        public string Tipo { get; set; }
        public int Qtd { get; set; }
        public decimal Valor { get; set; }
    }
}
