/*
 * Declares the severity, content-format and file-occurrence options that the logging settings use.
 */
namespace ComandaApp.Api.Logging.Enums;

public enum SystemLogLevel
{
    Debug,
    Info,
    Warning,
    Error,
    Critical
}

public enum LogContentType
{
    PlainText,
    Json,
}

public enum FileOccurrence
{
    Single,
    Daily,
    Hourly,
}
