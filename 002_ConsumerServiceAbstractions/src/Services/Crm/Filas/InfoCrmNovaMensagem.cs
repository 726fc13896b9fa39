using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Filas
{
    /// <summary>
    /// Queue message for an incoming or sent chat message, tied to a WhatsApp session.
    /// </summary>
    public class InfoCrmNovaMensagem
    {
        /// <summary>
        /// Data e hora que a mensagem foi marcada como enviada text do
        /// código do bot.
        /// </summary>
        public DateTime EnviadaEm { get; set; }
        /// <summary>
        /// Telefone do contato
        /// </summary>
        public string Telefone { get; set; }
        /// <summary>
        /// Nome do remetente
        /// </summary>
        public string Nome { get; set; }
        /// <summary>
        /// Identificador masterId la da base I_WHATSAPP_API, deve ser obtido
        /// ao obter a sessão.
        /// </summary>
        public string Identificador { get; set; }
    }
}
