namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// License identity settings. These key names differ from SistemaConfig's
    /// CODIGO_CLIENTE_GESTOR.
    /// </summary>
    public class LicencaConfig
    {
        /// <summary>
        /// CONSUMER, COD_CLIENTE_GESTOR, NUMERO
        /// </summary>
        public int? CodigoClienteGestor { get; set; }

        /// <summary>
        /// CONSUMER, COD_COMP_GESTOR, NUMERO
        /// </summary>
        public int? CodigoComputadorGestor { get; set; }

        /// <summary>
        /// CONSUMER/TOKEN65
        /// </summary>
        public string Token65 { get; set; }

        /// <summary>
        /// No key mapping is shown here for this flag.
        /// </summary>
        public bool ChecarAtivacaoAssinaturaGratisXDias { get; set; }
    }
}
