namespace Consumer.ServiceAbstractions.Services.Crm.Filas
{
    /// <summary>
    /// Queue message to block messages to one phone number for a WhatsApp session.
    /// </summary>
    public class InfoCrmMensagemBloqueio
    {
        /// <summary>
        /// Telefone do contato
        /// </summary>
        public string Telefone { get; set; }
        /// <summary>
        /// Identificador masterId la da base I_WHATSAPP_API, deve ser obtido
        /// ao obter a sessão.
        /// </summary>
        public string Identificador { get; set; }
    }
}
