namespace Consumer.Services.Wizard
{
    /// <summary>
    /// Legacy (pre-V20) product wizard (question and option) service on the creator's context.
    /// ServiceCreator builds it on its context; the members its callers use come with them.
    /// </summary>
    public class WizardService : ServiceContext
    {
    }
}
