using System;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// General system settings. VersaoBancoDados is a Version, unlike ConnectConfig.VersaoBase,
    /// which is a byte.
    /// </summary>
    public class SistemaConfig
    {
        /// <summary>
        /// CONSUMER/CODIGO_CLIENTE_GESTOR, NUMERO
        /// </summary>
        public int? CodigoClienteGestor { get; set; }

        /// <summary>
        /// CONSUMER/VERSAO_DB
        /// </summary>
        public Version VersaoBancoDados { get; set; }

        /// <summary>
        /// CONSUMER/AVISO_LIMPAR_BASE
        /// </summary>
        public bool MostrarAvisoLimparBase { get; set; }

        /// <summary>
        /// CONSUMER, MANIPULAR_NOTIFICACOES, ATIVO
        /// </summary>
        public bool ManipularNotificacoes { get; set; }
    }
}
