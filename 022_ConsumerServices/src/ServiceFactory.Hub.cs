namespace Consumer.Services;

public partial class ServiceFactory
{
    /// <summary>
    /// Hub services share the factory's logger and settings and reach other services through it.
    /// </summary>
    private T CreateHubServiceInternal<T>() where T : HubService, new()
    {
        var result = new T
        {
            Logger = Logger,
            DbSettings = DbSettings,
            Factory = this
        };
        result.Inicializar();
        return result;
    }
}
