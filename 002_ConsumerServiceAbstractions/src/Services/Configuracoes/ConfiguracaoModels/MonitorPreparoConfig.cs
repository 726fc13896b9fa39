/*
 * Holds the visibility time for orders on the preparation monitor, read as a plain integer.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class MonitorPreparoConfig
    {
        /// <summary>
        /// consumer/TEMPO_VIS_PEDIDO_PREPARO, TEMPO
        /// </summary>
        public int TempoVisibilidade { get; set; }
    }
}
