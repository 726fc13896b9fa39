using Microsoft.Extensions.Logging;
using System;

namespace Consumer.Core.Providers.Customizations
{
    /// <summary>
    /// Logger que descarta tudo; usado pelos clients criados sem injeção de dependência.
    /// </summary>
    public class CustomNullLogger<T> : ILogger<T>
    {
        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => false;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) { }
    }
}
