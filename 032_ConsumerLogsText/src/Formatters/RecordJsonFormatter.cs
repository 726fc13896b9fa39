/*
 * Converts one log entry into a single-line JSON object followed by a comma, and reads such a line
 * back into a LogEntry. The comma lets entries follow the '[' that the provider writes when it
 * starts a new JSON file.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Logs.Common;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using Newtonsoft.Json.Linq;
using System;

namespace Consumer.Logs.Text.Formatters
{
    /// <summary>Modelo para perder um erro completo com hierarquia.</summary>
    public class RecordJsonFormatter : ILogFormatter<string>
    {
        /// <summary>
        /// Null source, message or user become empty strings, and no exception gives an empty
        /// Exception field. This keeps every key present when Transform reads the line back.
        /// </summary>
        public string Format(EntryStatus status, string source, string message, Exception exception, string user)
        {
            string ex = "";

            if (exception != null)
            {
                ex = exception.RetornaExcecaoDetalhadaComInner();
            }

            var record = new
            {
                Date = DateTime.Now,
                Status = status.ToString(),
                Source = source ?? "",
                Message = message ?? "",
                Exception = ex,
                User = user ?? "",
            };

            return Newtonsoft.Json.JsonConvert.SerializeObject(record) + ",";
        }

        /// <summary>
        /// Reads a record written by <see cref="Format"/>, with its trailing comma; null for the
        /// lines that open or close the list.
        /// </summary>
        public ILogEntry Transform(string source)
        {
            // Trimming comes first so that the comma is the last character. For example, '{...},'
            // becomes '{...}', while '[' fails the '{' test below and returns null.
            string linha = source?.Trim().TrimEnd(',');
            if (string.IsNullOrEmpty(linha) || linha[0] != '{')
            {
                return null;
            }
            var record = JObject.Parse(linha);
            return new LogEntry
            {
                OcccuredAt = (DateTime)record["Date"],
                Status = Helper.ToEnum<EntryStatus>((string)record["Status"]),
                Source = (string)record["Source"],
                Message = (string)record["Message"],
                Exception = (string)record["Exception"],
                User = (string)record["User"],
            };
        }
    }
}
