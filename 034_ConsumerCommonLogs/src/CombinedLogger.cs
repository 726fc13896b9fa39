/*
 * Adapts a text file provider to ILogger. For exception entries it also forwards to
 * CustomObservability once that is initialized. WriteLog runs the file write first and the
 * observability write second.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Logs.Observability;
using Consumer.Logs.Text;
using System;
namespace Consumer.Common.Logs {
    public class CombinedLogger : ILogger {
        public TextFileLogProvider ProviderTextFile { get; }
        public CombinedLogger(TextFileLogProvider providerTextFile) {
            ProviderTextFile = providerTextFile;
        }
        private void EscreverArquivo(EntryStatus status, string source, string message, Exception exception, string user) {
            ProviderTextFile.Insert(status, source, message, exception, user);
        }
        private void EscreverObservabilidade(EntryStatus status, string source, string message, Exception exception, string user) {
            if (!CustomObservability.Initialized) { return; }
            // Only Exception entries are forwarded; every other status goes to the file alone.
            if (status != EntryStatus.Exception) { return; }
            // The placeholders are filled in order by message, source and user.
            string template = "{message} [{source}]({user})";
            if (exception != null) {
                CustomObservability.LogException(exception, template, message, source, user);
            } else {
                CustomObservability.LogError(template, message, source, user);
            }
        }
        public void WriteLog(EntryStatus status, string source, string message, Exception exception, string user) {
            // Each sink has its own empty catch, so a file failure still lets observability run,
            // and no error from either sink reaches the caller.
            try { EscreverArquivo(status, source, message, exception, user); } catch { }
            try { EscreverObservabilidade(status, source, message, exception, user); } catch { }
        }
    }
}
