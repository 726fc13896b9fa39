/*
 * Amount, optional payment method, optional card operator code and a note for one credit-account
 * entry.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels
{
    public class LancamentoFiadoDto
    {
        public decimal Valor { get; set; }

        public int? CodigoFormaPagamento { get; set; }

        public short? OperadoraCartao { get; set; }

        public string Observacao { get; set; }
    }
}
