using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Logs.Common;
using CALVONO.Common;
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
        /// fields when the line is read back. Line breaks in the message and detail become spaces,
        /// so that each entry stays on one dated line.
        /// </summary>
        public string Format(EntryStatus status, string source, string message, Exception exception, string user)
        {
            string detail = "";
            if (exception != null)
            {
                detail = exception.RetornaExcecaoDetalhadaComInner();
            }
            StringBuilder sb = new StringBuilder();
            // The timestamp must come first, because Transform reads the date from the first field.
            sb.Append(DateTime.Now.ToStringUniversal() + ";");
            sb.Append($"{status};");
            sb.Append(source + ";");
            sb.Append(UmaLinha(message) + ";");
            sb.Append(UmaLinha(detail) + ";");
            sb.Append(user + ";");
            return sb.ToString();
        }

        private static string UmaLinha(string texto)
            => texto == null ? null : string.Join(" ", texto.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));

        /// <summary>Reads a line written by <see cref="Format"/>; null for any other line.</summary>
        public ILogEntry Transform(string source)
        {
            var campos = source?.Split(';');
            DateTime? data = campos?.Length >= 7 ? Helper.ToDateTimeOrNull(campos[0]) : null;
            if (data == null)
            {
                return null;
            }
            return new LogEntry
            {
                OcccuredAt = data.Value,
                Status = Helper.ToEnum<EntryStatus>(campos[1]),
                Source = campos[2],
                Message = campos[3],
                Exception = campos[4],
                User = campos[5],
            };
        }
    }
}
