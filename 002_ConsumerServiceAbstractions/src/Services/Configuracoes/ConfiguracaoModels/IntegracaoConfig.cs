namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Flags for the delivery and menu integrations.
    /// </summary>
    public class IntegracaoConfig
    {
        /// <summary>
        /// INTEGRACAO_MELDANIA, ATIVO
        /// </summary>
        public bool MeldaNiaAtivo { get; set; }

        /// <summary>
        /// INTEGRACAO_DELIVERYHUB, ATIVO
        /// </summary>
        public bool DeliveryHubAtivo { get; set; }

        /// <summary>
        /// INTEGRACAO_DIDI, ATIVO
        /// </summary>
        public bool DidiAtivo { get; set; }
        public bool OpenDeliveryAtivo { get; set; }

        /// <summary>
        /// meldania.menu_versoes
        /// 3 - New API
        /// 2 - API Legado
        /// 1 - API Versão 1
        /// 0 - Desativada
        /// </summary>
        public short? MeldaniaVersao { get; set; }

        /// <summary>
        /// The provider used when DeliveryCustomAtivo is set.
        /// </summary>
        public RepositoriesCmd.DHCmd.ProviderIdInfo DeliveryCustomProvider { get; set; }
        public bool DeliveryCustomAtivo { get; set; }
        public bool KeetaAtivo { get; set; }
    }
}
