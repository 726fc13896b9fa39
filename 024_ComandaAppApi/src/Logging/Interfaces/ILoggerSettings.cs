/*
 * Holds one named logger's mutable configuration: target file and path, how often files occur,
 * output format, minimum level and retention days.
 */
using ComandaApp.Api.Logging.Enums;

namespace ComandaApp.Api.Logging.Interfaces;

public interface ILoggerSettings
{
    string LoggerName { get; set; }
    string FileName { get; set; }
    string FilePath { get; set; }
    FileOccurrence Occurrence { get; set; }
    LogContentType ContentType { get; set; }
    SystemLogLevel MinimumLevel { get; set; }
    int MaxRetainDays { get; set; }
}
