/*
 * Writes log entries to a "logs" collection in a LiteDB file and reads them back. Each operation
 * opens its own shared-mode connection through Open and disposes it at the end, so no handle is
 * held between calls and other processes can use the same file. Prepare creates the folder the
 * file lives in and the index on OcccuredAt that the date filters of Select and ClearDataBefore
 * use. Errors are caught and handed back inside the response objects instead of being thrown. The
 * nested logger passes each write to Insert.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Logs.Common;
using Consumer.Logs.LogProvider;
using LiteDB;
using System;
using System.IO;
using System.Linq;

namespace Consumer.Logs.LiteDb
{
    /// <summary>
    /// Grava os registros numa coleção de um banco LiteDB (um arquivo). O banco é aberto em modo
    /// compartilhado a cada operação, para que vários processos usem o mesmo arquivo.
    /// </summary>
    public class LiteDbLogProvider : ILogProvider<LogEntry>
    {
        /// <summary>
        /// Name of the collection every operation reads and writes.
        /// </summary>
        private const string Colecao = "logs";
        private readonly LiteDbLoggerSettings settings;
        /// <summary>
        /// Created on the first access to Logger and reused afterwards.
        /// </summary>
        private ILogger logger;

        public LiteDbLogProvider(LiteDbLoggerSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>Caminho completo do arquivo do banco.</summary>
        public string FileNamePath => Path.Combine(settings.FilePath, settings.FileName);

        public ILogger Logger => logger ?? (logger = new LiteDbLogger(this));

        /// <summary>
        /// Shared mode lets several processes open the file; each caller disposes the returned
        /// instance with a using block.
        /// </summary>
        private LiteDatabase Open()
            => new LiteDatabase(new ConnectionString { Filename = FileNamePath, Connection = ConnectionType.Shared });

        private static ILiteCollection<LogEntry> Logs(LiteDatabase db) => db.GetCollection<LogEntry>(Colecao);

        /// <summary>Cria a pasta, o arquivo e o índice por data, se faltarem.</summary>
        public SingleResponse<ProviderPreparationStatus> Prepare()
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists, so Prepare can be
                // called again.
                Directory.CreateDirectory(settings.FilePath);
                using (var db = Open())
                {
                    // Opening the database creates the file if needed, and EnsureIndex adds the
                    // date index only when it is missing.
                    Logs(db).EnsureIndex(x => x.OcccuredAt);
                }
                return new SingleResponse<ProviderPreparationStatus>(ProviderPreparationStatus.Success);
            }
            catch (Exception ex)
            {
                // The model is set to Error along with the exception, so callers can check either
                // one.
                return new SingleResponse<ProviderPreparationStatus>(ex) { Model = ProviderPreparationStatus.Error };
            }
        }

        public SingleResponse<LogProviderInfo> ClearData() => Clear(null);

        public SingleResponse<LogProviderInfo> ClearDataBefore(DateTime start) => Clear(start);

        /// <summary>Apaga todos os registros ou só os anteriores a <paramref name="before"/>.</summary>
        private SingleResponse<LogProviderInfo> Clear(DateTime? before)
        {
            var info = new LogProviderInfo();
            try
            {
                using (var db = Open())
                {
                    // Both calls return how many entries were removed, giving a message such as
                    // "42 registros removidos."; an entry dated exactly at before is kept, as the
                    // comparison is strict.
                    int removidos = before.HasValue
                        ? Logs(db).DeleteMany(x => x.OcccuredAt < before.Value)
                        : Logs(db).DeleteAll();
                    info.Message = $"{removidos} registros removidos.";
                }
                info.StatusOption = ProviderStatusOptions.Success;
                return new SingleResponse<LogProviderInfo>(info);
            }
            catch (Exception ex)
            {
                // The exception message replaces the count message in the returned info.
                info.StatusOption = ProviderStatusOptions.ClearError;
                info.Message = ex.Message;
                return new SingleResponse<LogProviderInfo>(ex) { Model = info };
            }
        }

        public IExecutionResponse Insert(EntryStatus status, string source, string message, Exception exception, string user)
        {
            try
            {
                // The time comes from the local clock, the exception is kept as its full ToString
                // text, and a null user falls back to the operating system account name.
                var entry = new LogEntry
                {
                    OcccuredAt = DateTime.Now,
                    Status = status,
                    Source = source,
                    Message = message,
                    Exception = exception?.ToString(),
                    User = user ?? Environment.UserName
                };
                using (var db = Open())
                {
                    Logs(db).Insert(entry);
                }
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>Registros do período, dos mais recentes para os mais antigos.</summary>
        public ListResponse<LogEntry> Select(DateTime start, DateTime end, int rowCount, EntryStatus? status)
        {
            try
            {
                using (var db = Open())
                {
                    // Find applies the date range, inclusive at both ends, in the database; the
                    // status filter, ordering and Take run in memory over those results, so a
                    // rowCount of 0 returns an empty list.
                    var entries = Logs(db).Find(x => x.OcccuredAt >= start && x.OcccuredAt <= end)
                        .Where(x => !status.HasValue || x.Status == status.Value)
                        .OrderByDescending(x => x.OcccuredAt)
                        .Take(rowCount)
                        .ToList();
                    // ToList has already read the entries, so the list stays valid after the using
                    // block disposes the database.
                    return new ListResponse<LogEntry>(entries);
                }
            }
            catch (Exception ex)
            {
                return new ListResponse<LogEntry>(ex);
            }
        }

        /// <summary>Logger que grava neste provedor.</summary>
        private sealed class LiteDbLogger : ILogger
        {
            private readonly LiteDbLogProvider provider;

            public LiteDbLogger(LiteDbLogProvider provider)
            {
                this.provider = provider;
            }

            /// <summary>
            /// The ExecutionResponse from Insert is dropped, so WriteLog gives its caller no sign
            /// of whether the write succeeded.
            /// </summary>
            public void WriteLog(EntryStatus status, string source, string message, Exception exception = null, string user = null)
                => provider.Insert(status, source, message, exception, user);
        }
    }
}
