/*
 * Order totals summary: count, value, service, discount and average value, plus deleted orders and
 * the average number of items per order.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class TotalPedidos
    {
        public int Qtd { get; set; }
        public decimal Valor { get; set; }
        public decimal ValorServico { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorMedio { get; set; }
        public int QtdePedidosExcluidos { get; set; }
        public decimal QuantidadeMediaItensPorPedido { get; set; }
    }
}
