namespace Consumer.CommonObjects.Logging
{
    /// <summary>
    /// Objeto que tem um <see cref="ILogger"/> (pode ser nulo: sem log).
    /// </summary>
    public interface ILoggable
    {
        ILogger Logger { get; }
    }
}
