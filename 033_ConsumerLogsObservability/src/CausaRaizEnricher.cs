using System;
using Serilog.Core;
using Serilog.Events;

namespace Consumer.Logs.Observability;

/// <summary>
/// Enricher Serilog que extrai a causa raiz de uma exceção e a
/// disponibiliza como uma propriedade nomeada para facilitar os filtros no Elastic Kibana.
/// </summary>
internal sealed class CausaRaizEnricher : ILogEventEnricher
{
    //Propriedade usada nas queries do Kibana
    public const string Propriedade = "ErroCausaRaiz";
    public void Enrich(
        LogEvent logEvent,
        ILogEventPropertyFactory propertyFactory)
    {
        Exception? ex = logEvent.Exception;

        // Se não houver exceção, nada a fazer.
        if (ex is null)
            return;
        // GetBaseException follows InnerException down to the innermost exception, so a wrapped
        // failure is tagged with its original type rather than the wrapper's type.
        Exception raiz = ex.GetBaseException();
        // AddPropertyIfAbsent keeps any ErroCausaRaiz value the event already carries.
        logEvent.AddPropertyIfAbsent(
            propertyFactory.CreateProperty(
                name: Propriedade,
                value: raiz.GetType().FullName,
                destructureObjects: false));
    }
}
