namespace Consumer.Services.Fidelidade
{
    /// <summary>
    /// Legacy (pre-V20) loyalty service on the creator's context.
    /// ServiceCreator builds it on its context; the members its callers use come with them.
    /// </summary>
    public class FidelidadeService : ServiceContext
    {
    }
}
