namespace Consumer.Logs.LogProvider
{
    /// <summary>
    /// Implement this interface to use special settings for the logger or the provider.
    /// </summary>
    public interface ILoggerSettings
    {
        /// <summary>
        /// The identifier of these settings. This property will lead the developer to decide which settings profile they will use.
        /// </summary>
        string Id { get; set; }
        
    }
}
