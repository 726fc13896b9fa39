using System;

namespace Consumer.ServiceAbstractions.Services.Geral.NotificacaoModels
{
    /// <summary>A new NOTIFICACAO, copied onto the entity by name; it is listed until ExpiraEm.</summary>
    public class NovaNotificacaoInfo
    {
        public string Tag { get; set; }
        public short Tipo { get; set; }
        public string Titulo { get; set; }
        public string Mensagem { get; set; }
        public string EnderecoWeb { get; set; }
        public DateTime? ExpiraEm { get; set; }
        public string CodigoOrigem { get; set; }
    }
}
