/*
 * Holds one PagamentoPrevisto record as plain settable properties with no logic; the order,
 * change, card and user fields are nullable and stay null unless assigned.
 */
namespace Consumer.Services.Financeiro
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
        /// <summary>
        /// PrePago is a non-nullable bool, so it reads false when never set.
        /// </summary>
        public bool PrePago { get; set; }
        public short? CodigoCredenciadoraCartao { get; set; }
        public string NumeroAutorizacao { get; set; }
    }
}
