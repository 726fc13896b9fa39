/*
 * Registers the file-logging pipeline as singletons shared for the app's lifetime: the settings, a
 * formatter chosen from those settings, and the logger that uses them.
 */
using ComandaApp.Api.Logging;
using ComandaApp.Api.Logging.Enums;
using ComandaApp.Api.Logging.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ComandaApp.Api.Extensions;

public static class LoggingExtensions
{
    public static IServiceCollection AddSystemLogging(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.AddSingleton<ILoggerSettings, SystemLoggerSettings>();
        
        services.AddSingleton<ILogFormatter>(provider =>
        {
            var settings = provider.GetRequiredService<ILoggerSettings>();

            // The formatter is chosen once, when it is first resolved. Json gets the JSON
            // formatter, and every other content type falls back to plain text.
            return settings.ContentType switch
            {
                LogContentType.Json => new JsonLogFormatter(),
                _ => new PlainTextLogFormatter()
            };
        });
        
        services.AddSingleton<ISystemLogger, SystemFileLogger>();

        return services;
    }
}
