using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Resumos.CupomModels
{
    /// <summary>
    /// Loyalty campaign lines of the bill receipt: the customer's balances, or the active campaign's message.
    /// </summary>
    public class CampanhaContaInfo
    {
        public IEnumerable<SaldoCampanhaContaInfo> Saldos { get; set; } = new List<SaldoCampanhaContaInfo>();
        public bool TemAtiva { get; set; }
        public string Mensagem { get; set; }
    }

    public class SaldoCampanhaContaInfo
    {
        public string DescricaoSaldo { get; set; }
    }
}
