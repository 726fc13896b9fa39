namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoEstacaoModels
{
    /// <summary>
    /// Rendering options for a station window.
    /// </summary>
    public class RenderizacaoEstacaoConfig
    {
        /// <summary>
        /// tplocal/DirectX
        /// </summary>
        public bool UsarRenderizacaoDirectX { get; set; }

        /// <summary>
        /// Utilizar Sombra nas Janelas
        /// </summary>
        public bool UsarSombraJanelas { get; set; }
    }
}
