using System;

namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    /// <summary>
    /// One queued message (FILAMENSAGEM) as returned by the message queue searches.
    /// </summary>
    public class MensagemInfo
    {
        public string Id { get; set; }
        public string Nome { get; set; }
        public string Tag { get; set; }
        public string Mensagem { get; set; }
        public DateTime InseridaEm { get; set; }
        public int NumeroRetirada { get; set; }
        public DateTime? ExpiraEm { get; set; }
    }
}
