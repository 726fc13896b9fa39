using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;

namespace Consumer.Impressao
{
    /// <summary>
    /// Settings a receipt is laid out with: this machine's printer and whether item totals are summarised.
    /// </summary>
    public class CupomSettings
    {
        /// <summary>
        /// Shows the total in the main item (add-ons included) and hides the unit value column
        /// (parameter ResumirTotalItens).
        /// </summary>
        public bool ResumirTotal { get; set; }

        public ImpressaoLocalConfig ImpressaoLocal { get; set; } = new ImpressaoLocalConfig();
    }
}
