/*
 * Holds how a station finds its Pix monitor, either by device name or by index.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels
{
    public class MonitorPixEstacaoConfig
    {
        /// <summary>
        /// Configurado is true when a name is set or the index is zero or more, so the defaults
        /// (empty name, -1) give false.
        /// </summary>
        public bool Configurado => !string.IsNullOrEmpty(MonitorPixDeviceName) || MonitorPixIndice >= 0;

        /// <summary>
        /// GENERAL/MonitorPixDeviceName
        /// </summary>
        public string MonitorPixDeviceName { get; set; } = string.Empty;

        /// <summary>
        /// GENERAL/MonitorPixIndice
        /// </summary>
        public int MonitorPixIndice { get; set; } = -1;
    }
}
