/*
 * Defines how one log entry becomes a single string: level, source, message, optional exception,
 * optional user and timestamp.
 */
using ComandaApp.Api.Logging.Enums;

namespace ComandaApp.Api.Logging.Interfaces;

public interface ILogFormatter
{
    string Format(
        SystemLogLevel level,
        string source,
        string message,
        System.Exception? exception,
        string? user,
        DateTime timestamp);
}
