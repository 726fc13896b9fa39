/*
 * Writes formatted log entries to text files, one entry at a time. Each call is first filtered by
 * the configured minimum level. The entry is then formatted by the injected ILogFormatter, and a
 * file name is chosen from the settings' occurrence: daily, hourly or a single undated file. The
 * directory is created if needed and the text is appended in UTF-8. A one-slot semaphore stops
 * concurrent calls on the same instance from interleaving their writes. After each successful
 * append, a background sweep deletes dated log files older than the retention window. Failures
 * inside the write step are swallowed.
 */
using ComandaApp.Api.Logging.Interfaces;
using ComandaApp.Api.Logging.Enums;


namespace ComandaApp.Api.Logging
{
    public class SystemFileLogger : ISystemLogger
    {
        #region Fields
        private readonly ILoggerSettings _settings;
        private readonly ILogFormatter _formatter;
        /// <summary>
        /// This one-slot gate is shared by every call on this instance, and it orders writes only
        /// within this instance.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;
        #endregion

        #region Constructor
        public SystemFileLogger(ILoggerSettings settings, ILogFormatter formatter)
        {
            _settings = settings;
            _formatter = formatter;
            _semaphore = new SemaphoreSlim(1, 1);
        }
        #endregion

        #region Public Methods
        public async Task LogAsync(SystemLogLevel level, string source, string message,
                                  System.Exception exception = null, string user = null)
        {
            // The comparison depends on the numeric order of the SystemLogLevel values. Filtered
            // calls return before the semaphore is touched.
            if (level < _settings.MinimumLevel)
                return;

            // The wait happens outside the try, so the Release in finally only runs for a slot
            // that was actually acquired.
            await _semaphore.WaitAsync();
            try
            {
                // A single local-time value is used for both the entry text and the file name, so
                // an entry always lands in the file for its own day or hour.
                var timestamp = DateTime.Now;

                // Formatar mensagem
                var formattedMessage = _formatter.Format(level, source, message, exception, user, timestamp);

                // Determinar arquivo destino
                var filePath = GetCurrentLogFilePath(timestamp);

                // Garantir que diretório existe
                await EnsureDirectoryExistsAsync(Path.GetDirectoryName(filePath));

                // Escrever no arquivo
                await File.AppendAllTextAsync(filePath, formattedMessage + Environment.NewLine, System.Text.Encoding.UTF8);

                // Limpar arquivos antigos (em background)
                _ = Task.Run(() => CleanupOldFilesAsync());
            }
            catch
            {
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task LogErrorAsync(string source, System.Exception exception, string additionalInfo = null, string user = null)
        {
            // An empty or null additionalInfo gives the fixed text "System error occurred".
            // Otherwise the info is appended after "System error: ".
            var message = string.IsNullOrEmpty(additionalInfo)
                ? "System error occurred"
                : "System error: " + additionalInfo;

            await LogAsync(SystemLogLevel.Error, source, message, exception, user);
        }

        public async Task LogInfoAsync(string source, string message, string user = null)
        {
            await LogAsync(SystemLogLevel.Info, source, message, null, user);
        }

        public async Task LogWarningAsync(string source, string message, string user = null)
        {
            await LogAsync(SystemLogLevel.Warning, source, message, null, user);
        }
        #endregion

        #region Private Methods
        private string GetCurrentLogFilePath(DateTime timestamp)
        {
            var fileName = _settings.FileName;

            // Daily gives names like "ConsumerApi.log_yyyy-MM-dd.txt" and Hourly adds "_HH". Any
            // other occurrence value gives one undated "ConsumerApi.log.txt".
            string? filePart = _settings.Occurrence switch
            {
                FileOccurrence.Daily => timestamp.ToString("yyyy-MM-dd"),
                FileOccurrence.Hourly => timestamp.ToString("yyyy-MM-dd_HH"),
                _ => null
            };

            if (!string.IsNullOrEmpty(filePart))
                fileName += "_" + filePart;

            fileName += ".txt";

            return Path.Combine(_settings.FilePath, fileName);
        }

        private static async Task EnsureDirectoryExistsAsync(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                await Task.Run(() => Directory.CreateDirectory(directoryPath));
            }
        }

        private async Task CleanupOldFilesAsync()
        {
            try
            {
                var directory = new DirectoryInfo(_settings.FilePath);
                if (!directory.Exists)
                    return;

                var cutoffDate = DateTime.Now.AddDays(-_settings.MaxRetainDays);
                // The "_*.txt" pattern matches only dated files, so the undated single file is
                // never deleted. Age is judged by file creation time, not by the date in the name.
                var oldFiles = directory.GetFiles($"{_settings.FileName}_*.txt")
                    .Where(f => f.CreationTime < cutoffDate);

                foreach (var file in oldFiles)
                {
                    // The sweep runs outside the semaphore, and any error in it is swallowed by
                    // the catch below.
                    await Task.Run(() => file.Delete());
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
