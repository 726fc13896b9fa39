/*
 * Holds order totals and texts for a printed summary. Every money value is a plain decimal that
 * reads 0 when unset, and nothing here derives ValorTotal from the other amounts.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ResumoPedido
    {
        public int Codigo { get; set; }
        public string FormaPagamento { get; set; }
        public string Observacao { get; set; }
        public string TipoEntrega { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorDescontoIcmsDeson { get; set; }
        public decimal ValorEntrega { get; set; }
        public decimal ValorItens { get; set; }
        public decimal ValorIva { get; set; }
        public decimal ValorServico { get; set; }
        public decimal ValorTotal { get; set; }
    }
}
