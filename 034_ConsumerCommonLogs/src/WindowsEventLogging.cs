/*
 * Writes information and error entries to the Windows Application event log, prefixing each
 * message with its origin, and swallows any failure so none reaches the caller.
 */
using System;
using System.Diagnostics;
namespace Consumer.Common.Logs {
    public class WindowsEventLogging {
        private const string CONSUMER = "Consumer";
        private static void WriteLogInternal(string source, string message, EventLogEntryType entryType) {
            // The origin only shapes the text: "Sync" and "falhou" become "Sync: falhou". The
            // event source is always Application.
            var _message = source + ": " + message;
            try {
                using (EventLog eventLog = new EventLog("Application")) {
                    eventLog.Source = "Application";
                    eventLog.WriteEntry(_message, entryType);
                }
            } catch (Exception) { }
        }
        /// <summary>
        /// Without an origem, the CONSUMER constant is used as the prefix.
        /// </summary>
        public static void WriteInfo(string message) {
            WriteLogInternal(CONSUMER, message, EventLogEntryType.Information);
        }
        public static void WriteInfo(string origem, string message) {
            WriteLogInternal(origem, message, EventLogEntryType.Information);
        }
        public static void WriteError(string message) {
            WriteLogInternal(CONSUMER, message, EventLogEntryType.Error);
        }
        public static void WriteError(string origem, string message) {
            WriteLogInternal(origem, message, EventLogEntryType.Error);
        }
    }
}
