namespace Consumer.Services.Contato
{
    /// <summary>
    /// Legacy (pre-V20) contact service: customers, their addresses and couriers, on the creator's context.
    /// ServiceCreator builds it on its context; the members its callers use come with them.
    /// </summary>
    public class ContatoService : ServiceContext
    {
    }
}
