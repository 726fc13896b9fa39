namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    /// <summary>
    /// One queued message as returned by the message queue searches.
    /// </summary>
    public class MensagemInfo
    {
    }
}
