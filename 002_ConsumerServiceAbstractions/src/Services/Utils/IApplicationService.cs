namespace Consumer.ServiceAbstractions.Services.Utils
{
    /// <summary>
    /// Utility service of the App (its settings, such as the CefSharp ones).
    /// </summary>
    public interface IApplicationService
    {
    }
}
