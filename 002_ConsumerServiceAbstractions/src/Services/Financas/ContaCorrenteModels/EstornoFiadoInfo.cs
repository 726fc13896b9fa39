
/*
 * Data gathered before reversing a credit-account entry: the customer, the amounts, the payment
 * link, whether the entry was already reversed, and the customer's current balance.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels
{
    public class EstornoFiadoInfo
    {
        public int CodigoCliente { get; set; }

        public string Observacao { get; set; }

        public decimal? Credito { get; set; }
        public decimal? Debito { get; set; }

       public int? CodigoPagamento { get; set; }

       public bool JaFoiEstornado { get; set; }

       public decimal SaldoAtualCliente { get; set; }
    }
}
