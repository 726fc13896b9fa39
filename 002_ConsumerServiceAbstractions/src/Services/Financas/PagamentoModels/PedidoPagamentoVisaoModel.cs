/*
 * Holds one payment row of an order view: method name, paid amount, change, note, and an optional
 * current account code and amount; every money field is nullable.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class PedidoPagamentoVisaoModel
    {
        public string FormaPagamento { get; set; }
        public decimal? ValorPago { get; set; }
        public string Observacao { get; set; }
        public decimal? ValorTroco { get; set; }
        public int? CodigoContaCorrente { get; set; }
        public decimal? ValorContaCorrente { get; set; }
    }
}
