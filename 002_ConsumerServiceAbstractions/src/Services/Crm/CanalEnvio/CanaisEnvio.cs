namespace Consumer.ServiceAbstractions.Services.Crm.CanalEnvio
{
    /// <summary>
    /// Enum com os canais de envio de mensagem disponíveis
    /// </summary>
    public enum CanaisEnvio
    {
        /// <summary>
        /// Numeric values identify the sending channel; changing them alters what stored values
        /// mean.
        /// </summary>
        WAQRCode = 1,
        MetaAPI = 2
    }
}
