using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Logs.Common;
using CALVONO.Common.Extensions;
using System;
using System.Text;

namespace Consumer.Logs.Text.Formatters
{
    /// <summary>Modelo para perder um erro sem hierarquia.</summary> 
    public class RecordPlainTextFormatter : ILogFormatter<string>
    {
        /// <summary>
        /// Fields are joined with ';' and never escaped, so a ';' inside a message shifts the
        /// fields when the line is read back.
        /// </summary>
        public string Format(EntryStatus status, string source, string message, Exception exception, string user)
        {
            string detail = "";
            if (exception != null)
            {
                detail = exception.RetornaExcecaoDetalhadaComInner();
            }
            StringBuilder sb = new StringBuilder();
            // The timestamp must come first, because Select and ClearDataBefore read a fixed-width
            // date prefix from each line.
            sb.Append(DateTime.Now.ToStringUniversal() + ";");
            sb.Append($"{status};");
            sb.Append(source + ";");
            sb.Append(message + ";");
            sb.Append(detail + ";");
            sb.Append(user + ";");
            return sb.ToString();
        }

        public ILogEntry Transform(string source)
        {
            return new LogEntry();
        }
    }
}
