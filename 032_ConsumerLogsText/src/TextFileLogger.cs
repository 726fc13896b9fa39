using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using System;

namespace Consumer.Logs.Text
{
    /// <summary>Objeto de registro de log que encaminha as entradas ao provedor de arquivo texto.</summary>
    public class TextFileLogger : ILogger
    {
        /// <summary>Provedor que grava os registros no arquivo.</summary>
        public TextFileLogProvider Provider { get; private set; }

        /// <summary>
        /// Holds the provider passed in; every write goes through that provider, so loggers sharing
        /// one provider share its file and lock.
        /// </summary>
        public TextFileLogger(TextFileLogProvider provider)
        {
            Provider = provider;
        }

        public void WriteLog(EntryStatus status, string source, string message, Exception exception, string user)
        {
            // The response from Insert is discarded, so a failed write is not reported to the
            // caller.
            Provider.Insert(status, source, message, exception, user);
        }
    }
}
