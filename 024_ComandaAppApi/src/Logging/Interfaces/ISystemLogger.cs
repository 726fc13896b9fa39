/*
 * Defines an asynchronous logging contract with one general method taking any level, plus error,
 * info and warning variants. Exception, user and extra information are optional inputs.
 */
using ComandaApp.Api.Logging.Enums;

namespace ComandaApp.Api.Logging.Interfaces;

public interface ISystemLogger
{
    Task LogAsync(SystemLogLevel level, string source, string message, System.Exception? exception = null, string? user = null);
    Task LogErrorAsync(string source, System.Exception exception, string? additionalInfo = null, string? user = null);
    Task LogInfoAsync(string source, string message, string? user = null);
    Task LogWarningAsync(string source, string message, string? user = null);
}
