using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using System;

namespace Consumer.Logs.Common
{
    /// <summary>
    /// Registro de log lido de um provedor (ou montado a partir de um aviso de progresso).
    /// </summary>
    public class LogEntry : ILogEntry
    {
        public DateTime OcccuredAt { get; set; }
        public EntryStatus Status { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
        public string User { get; set; }
    }
}
