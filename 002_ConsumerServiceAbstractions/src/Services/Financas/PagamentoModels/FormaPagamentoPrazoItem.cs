/*
 * Holds one card operator row with a Vincular flag, the operator name, a term in days and a fee
 * rate.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class FormaPagamentoPrazoItem
    {
        public int CodigoOperadoraCartao { get; set; }
        public bool Vincular { get; set; }
        public string NomeOperadora { get; set; }
        public int PrazoDias { get; set; }
        public decimal Taxa { get; set; }
    }
}
