/*
 * Holds a compact payment view: code, optional method code, a single text for method and card
 * operator, amount and note.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class PagamentoVisaoModel
    {
        public int Codigo { get; set; }
        public int? CodigoFormaPagamento { get; set; }
        public string FormaPagamentoOperadoraCartao { get; set; }
        public decimal Valor { get; set; }
        public string Observacao { get; set; }
    }
}
