using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels.Commom;

namespace Consumer.ServiceAbstractions.Services.Resumos.CupomModels
{
    /// <summary>
    /// Payments of the bill receipt: prepaid, paid and expected ones, the on-account ("fiado") balance,
    /// what is missing, the change and the value per person.
    /// </summary>
    public class FinanceiroContaInfo
    {
        public List<ImpressaoPagamento> PrePagos { get; set; } = new List<ImpressaoPagamento>();
        public List<ImpressaoPagamento> Pagamentos { get; set; } = new List<ImpressaoPagamento>();
        public List<ImpressaoPagamento> Previstos { get; set; } = new List<ImpressaoPagamento>();

        public decimal TotalFiado { get; set; }
        public string NomeFiado { get; set; }

        /// <summary>Stored sign: positive means the customer owes.</summary>
        public decimal? SaldoAtualContaCorrente { get; set; }

        public decimal? TotalDiferenca { get; set; }
        public decimal? ValorTroco { get; set; }
        public decimal? ValorPorPessoa { get; set; }
    }
}
