/*
 * Holds a planned payment for an order: method, amount, change, card operator code and name,
 * credenciadora code, authorization, note, registering user and a prepaid flag. It shares many
 * names with PagamentoInfoModel but adds Codigo, OperadoraCartaoNome and CodigoUsuarioCadastro,
 * and lacks the transaction and terminal fields.
 */
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class PagamentoPrevistoInfoModel
    {
        public int Codigo { get; set; }
        public int? CodigoPedido { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public decimal Valor { get; set; }
        public decimal? ValorTroco { get; set; }
        public short? OperadoraCartao { get; set; }
        public string OperadoraCartaoNome { get; set; }
        public string Observacao { get; set; }
        public int? CodigoUsuarioCadastro { get; set; }
        public bool PrePago { get; set; }
        public short? CodigoCredenciadoraCartao { get; set; }
        public string NumeroAutorizacao { get; set; }
    }
}
