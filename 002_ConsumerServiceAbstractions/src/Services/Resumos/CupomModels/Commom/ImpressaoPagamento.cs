using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Resumos.CupomModels.Commom
{
    /// <summary>
    /// One payment line of a receipt.
    /// </summary>
    public class ImpressaoPagamento
    {
        public FormasPagamento FormasPagamento { get; set; }
        public string Descricao { get; set; }

        /// <summary>Card operator name; null for payments without one.</summary>
        public string OperadoraCartao { get; set; }
        public string Observacao { get; set; }
        public decimal Valor { get; set; }
        public decimal? ValorTroco { get; set; }
    }
}
