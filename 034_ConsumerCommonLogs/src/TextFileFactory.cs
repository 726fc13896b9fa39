/*
 * Builds text log settings and providers with the defaults used by AppLogging and FiscalLogging,
 * and deletes old log files by last write time.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Logs.Text;
using System;
using System.IO;
namespace Consumer.Common.Logs {
    public static class TextFileFactory {
        public static TextFileSettings CreateFileSettings(string inicialContent) {
            // Caps a file at 2 MB and seeds it with inicialContent.
            return new TextFileSettings() { MaxSizeInMb = 2, InitialContent = inicialContent };
        }
        public static TextFileLogProvider CreateProvider(TextFileLoggerSettings settings) {
            return new TextFileLogProvider(settings);
        }
        public static TextFileLogProvider CreateTextJsonProvider(string prefix, FileOccurrences occurences) {
            // The prefix serves as both logger name and file name. Content is JSON, written to
            // PathHelper.LogFolder unless the overload taking filePath is used.
            return new TextFileLogProvider(new TextFileLoggerSettings(prefix) { FileName = prefix, FilePath = PathHelper.LogFolder, Occurrence = occurences, ContentType = TextContentTypes.Json });
        }
        public static TextFileLogProvider CreateTextJsonProvider(string prefix, FileOccurrences occurences, TextFileSettings fileSettings) {
            return new TextFileLogProvider(new TextFileLoggerSettings(prefix) { FileName = prefix, FilePath = PathHelper.LogFolder, Occurrence = occurences, ContentType = TextContentTypes.Json, FileSettings = fileSettings });
        }
        public static TextFileLogProvider CreateTextJsonProvider(string prefix, FileOccurrences occurences, TextFileSettings fileSettings, string filePath) {
            return new TextFileLogProvider(new TextFileLoggerSettings(prefix) { FileName = prefix, FilePath = filePath, Occurrence = occurences, ContentType = TextContentTypes.Json, FileSettings = fileSettings });
        }
        public static void ClearFiles(string path, string searchPattern, DateTime limit, ILogger logger) {
            string msg;
            string source = nameof(ClearFiles);
            // Lists only the top level of path; a missing directory throws before anything is
            // deleted.
            var files = Directory.GetFiles(path, searchPattern);
            foreach (string file in files) {
                DateTime dataArquivo = File.GetLastWriteTime(file);
                // The cutoff is inclusive: a file last written exactly at limit is deleted, while
                // one written a second later is kept. An exception from File.Delete stops the
                // loop, leaving the remaining files in place.
                if (dataArquivo <= limit) {
                    msg = $"{file} - {dataArquivo}";
                    // The entry is logged before the delete, so it does not prove the file was
                    // removed.
                    logger?.WriteLog(EntryStatus.Information, source, msg, null);
                    File.Delete(file);
                }
            }
        }
    }
}
