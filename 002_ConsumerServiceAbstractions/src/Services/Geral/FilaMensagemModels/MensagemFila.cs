namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    /// <summary>A queued message as the queue listing shows it, with the note left when it expired.</summary>
    public class MensagemFila : MensagemInfo
    {
        public string Observacao { get; set; }
    }
}
