using System;

namespace Consumer.CommonObjects.Logging
{
    /// <summary>
    /// Um registro de log lido de volta de um provedor.
    /// </summary>
    public interface ILogEntry
    {
        DateTime OcccuredAt { get; set; }
        EntryStatus Status { get; set; }
        string Source { get; set; }
        string Message { get; set; }
        string Exception { get; set; }
        string User { get; set; }
    }
}
