/*
 * Plain data holder: a payment-form label with an integer count and decimal amount.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class FormaDePagamentoAgrupada
    {
        public string FormaPagamento { get; set; }
        public int Qtd { get; set; }
        public decimal Valor { get; set; }
    }
}
