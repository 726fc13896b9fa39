using System;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Settings for syncing with Consumer Connect.
    /// </summary>
    public class ConnectConfig
    {
        /// <summary>
        /// Guid único para cada base de dados.
        /// CONSUMER/CONNECT_GUID
        /// </summary>
        public string DbGuid { get; set; }

        /// <summary>
        /// Versão da base de dados compatível com a versão do Consumer Connect.
        /// CONSUMER/VERSAO_DB
        /// </summary>
        public byte? VersaoBase { get; set; }

        /// <summary>
        /// Data e Hora do último início de sincronização manual realizado.
        /// CONSUMER/INI_SINCRONIZACAO
        /// </summary>
        public DateTime? InicioSincronizacaoEm { get; set; }

        /// <summary>
        /// Data e Hora da última sincronização manual finalizada com sucesso.
        /// CONSUMER/ULTIMA_SINCRONIZACAO
        /// </summary>
        public DateTime? UltimaSincronizacaoEm { get; set; }

        /// <summary>
        /// Data e Hora da última solicitação de exclusão do banco de dados.
        /// CONSUMER/DT_SOLICITACAO_EXCLUSAO
        /// </summary>
        public DateTime? SolicitacaoExclusaoEm { get; set; }
    }
}
