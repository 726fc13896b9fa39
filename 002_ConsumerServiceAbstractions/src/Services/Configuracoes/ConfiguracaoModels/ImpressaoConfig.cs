/*
 * Holds one printing option: whether item totals are printed in summarized form.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class ImpressaoConfig
    {
        /// <summary>
        /// CONSUMER
        /// RESUMIR_TOTAL_ITENS
        /// </summary>
        public bool ResumirTotalItens { get; set; }
    }
}
