/*
 * Flags which extra payment data is required: a POS, a card operator code, an authorization
 * number.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.FormaPagamentoModels
{
    public class DadosPgtoObrigacao
    {
        public bool RequerPos { get; set; }
        public bool RequerCodigoOperadoraCartao { get; set; }
        public bool RequerNumeroAutorizacao { get; set; }
    }
}
