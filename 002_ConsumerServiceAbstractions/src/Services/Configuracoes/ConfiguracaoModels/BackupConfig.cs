namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Backup settings. The tokens here are credentials for the storage services.
    /// </summary>
    public class BackupConfig
    {
        /// <summary>
        /// CONSUMER/CNPJ_LICENCA
        /// </summary>
        public string Cnpj { get; set; }

        /// <summary>
        /// CONSUMER/VERSAO_BACKUP
        /// </summary>
        public string Versao { get; set; }

        /// <summary>
        /// Caminho de salvamento dos backups gerados.
        /// CONSUMER/PASTA_BACKUP
        /// </summary>
        public string PastaBackup { get; set; }

        /// <summary>
        /// Token exclusivo da integração com o Dropbox.
        /// CONSUMER | TOKEN_DROPBOX
        /// </summary>
        public string TokenDropBox { get; set; }

        /// <summary>
        /// Refresh Token exclusivo da integração com Google Drive
        /// CONSUMER | GOOGLE_REFRESHTOKEN
        /// </summary>
        public string GoogleRefreshToken { get; set; }
    }
}
