/*
 * Default settings for the system file logger: daily files based on "ConsumerApi.log", Info as the
 * minimum level and 15 days of retention. The target directory is resolved once in the constructor
 * as the "Sistema" folder from the injected directory resolver.
 */
using ComandaApp.Api.Logging.Enums;

namespace ComandaApp.Api.Logging
{
    public class SystemLoggerSettings : ComandaApp.Api.Logging.Interfaces.ILoggerSettings
    {
        const string SystemLogsFolderName = "Sistema";
        public string LoggerName { get; set; } = "SystemLogger";
        public string FileName { get; set; } = "ConsumerApi.log";
        public FileOccurrence Occurrence { get; set; } = FileOccurrence.Daily;
        public SystemLogLevel MinimumLevel { get; set; } = SystemLogLevel.Info;
        public int MaxRetainDays { get; set; } = 15;

        public SystemLoggerSettings(ComandaApp.Application.Common.Logging.ILogDirectoryResolver logDirectory)
        {
            // The directory is resolved only at construction time. Assigning FilePath later
            // replaces it.
            FilePath = logDirectory.GetDirectory(SystemLogsFolderName);
        }

        public string FilePath { get; set; }
        public LogContentType ContentType { get; set; }
    }
}
