namespace Consumer.Services.FilaMensagem
{
    /// <summary>
    /// Legacy (pre-V20) message-queue service on the creator's context.
    /// ServiceCreator builds it on its context; the members its callers use come with them.
    /// </summary>
    public class FilaMensagemService : ServiceContext
    {
    }
}
