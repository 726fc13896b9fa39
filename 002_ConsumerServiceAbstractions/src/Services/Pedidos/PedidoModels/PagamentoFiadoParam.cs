/*
 * Holds a credit payment for an order: the client and order codes are required ints, while the
 * cash register, the payment method and the four amounts are nullable and stay null unless set.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PagamentoFiadoParam
    {
        public int? CodigoCaixa { get; set; }
        public int CodigoCliente { get; set; }
        public int? CodigoFormaPagamento { get; set; }
        public int CodigoPedido { get; set; }
        public decimal? TotalServico { get; set; }
        public decimal? Valor { get; set; }
        public decimal? ValorFaltante { get; set; }
        public decimal? ValorTotalItens { get; set; }
    }
}
