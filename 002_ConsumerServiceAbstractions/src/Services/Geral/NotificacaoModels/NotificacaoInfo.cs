/*
 * Adds the stored integer code and insertion time to the inherited new-notification fields.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Geral.NotificacaoModels
{
    /// <summary>A stored NOTIFICACAO.</summary>
    public class NotificacaoInfo : NovaNotificacaoInfo
    {
        public int Codigo { get; set; }
        public DateTime InseridaEm { get; set; }
    }
}
