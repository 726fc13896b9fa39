// Stands in for Serilog.Enrichers.GlobalLogContext (Enrich.FromGlobalLogContext()).
using Serilog.Configuration;
using Serilog.Context;
using System;

namespace Serilog
{
    public static class GlobalLogContextLoggerConfigurationExtensions
    {
        /// <summary>Adds the properties pushed on <see cref="GlobalLogContext"/> to every event.</summary>
        public static LoggerConfiguration FromGlobalLogContext(this LoggerEnrichmentConfiguration enrich)
        {
            if (enrich == null) throw new ArgumentNullException(nameof(enrich));
            return enrich.With(new GlobalLogContextEnricher());
        }
    }
}
