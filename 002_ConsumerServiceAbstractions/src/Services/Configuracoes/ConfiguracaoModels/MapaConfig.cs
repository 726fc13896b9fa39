namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Map settings.
    /// </summary>
    public class MapaConfig
    {
        /// <summary>
        /// Consumer - Chave GoogleMaps
        /// </summary>
        public string ChaveGoogle { get; set; }
    }
}
