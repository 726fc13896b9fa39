using Elastic.CommonSchema.Serilog;
using Elastic.Serilog.Sinks;
using Elastic.Transport;
using Serilog;
using Serilog.Context;
using Serilog.Events;
using Serilog.Exceptions;
using System;
using System.Collections.Generic;

namespace Consumer.Logs.Observability;

/// <summary>
/// Classe estática base para configurar o ambiente de Observabilidade com Serilog.WithExceptionDetails() e integração com o Elastic ELK.
/// Utiliza o padrão Explicit IDs para correlacionar requisições do Log e Métrica por CorrelationId, e em seguida,
/// envia logs e métricas para ElasticSearch, adicionando como tags na mensagem as telemetrias que são passadas.
/// </summary>
public static class CustomObservability
{
    // Flag de resiliência: informa se o envio ao Elastic está ativo
    public static bool Initialized { get; private set; }
    /// <summary>
    /// Método de inicialização que configura o Serilog com envio ao Elasticsearch e,
    /// em caso de falha, gravação em arquivo local.
    /// Permite a inicialização em ambientes estáticos, que não possuem um IHostBuilder (GenericHost) ou ILoggingBuilder.
    /// </summary>
    /// <param name="applicationIdentifier">Id da aplicação.</param>
    /// <param name="applicationVersion">Versão da aplicação.</param>
    /// <param name="localLogPath">Caminho para a saída do log.</param>
    public static void Initialize(string applicationIdentifier, string applicationVersion, string localLogPath, string elasticUrl, string elasticApiKey, string globalCorrelationId = null)
    {
        string serviceName = applicationIdentifier;

        // Configuração base dos enrichers compartilhados por ambos os caminhos
        var config = new LoggerConfiguration()
            .MinimumLevel.Debug()                               // Entrypoints e crawlers precisam de Debug
            .Enrich.FromLogContext()
            .Enrich.WithExceptionDetails()                      // Captura pilha de exceções no objeto
            .Enrich.With(new CausaRaizEnricher())               // Adiciona o tipo da exceção raiz como propriedade no corpo do log,
                                                                // tornando mais prática a busca por causa raiz
            .Enrich.FromGlobalLogContext()                      // Extrai valores do GlobalLogContext para o documento
            .Enrich.WithMachineName()                           // Adiciona o nome da máquina para rastreamento
            .Enrich.WithProcessId()                             // Identifica o processo (Crawler vs Backend vs EventEmitter)
            .Enrich.WithThreadId()                              // Diferencia as threads para paralelismo
            .Enrich.WithProperty("ServiceName", serviceName)    // Nome do sistema para filtros no Kibana (Fatores Externos)
            .Enrich.WithProperty("app.version", applicationVersion);  // Versão da aplicação (Fatores Externos)

        // Correlação global (ativa) via .NET Frame primeiro
        if (globalCorrelationId != null)
        {
            // This value is attached to every event from this logger. It uses the same lowercase
            // name, correlationid, that the telemetry methods push.
            config = config.Enrich.WithProperty("correlationid", globalCorrelationId);
        }

        // Only exceptions thrown while configuring the Elasticsearch sink or building its logger
        // reach the catch below. In that case Initialized stays false and the file sink is used
        // instead.
        try
        {
            config = config.WriteTo.Elasticsearch(
                [new Uri(elasticUrl)],
                opts =>
                {
                    // The data stream name is built as type-dataset-namespace. For a service
                    // "Billing" it becomes logs-custom-logs-billing-default. The dataset is
                    // lowercased because Elasticsearch rejects uppercase index names.
                    opts.DataStream = new Elastic.Ingest.Elasticsearch.DataStreams.DataStreamName("logs", $"custom-logs-{serviceName}".ToLowerInvariant(), "default");
                    // Failure makes a failed bootstrap of the data stream templates raise an error
                    // instead of being ignored.
                    opts.BootstrapMethod = Elastic.Ingest.Elasticsearch.BootstrapMethod.Failure;
                },
                transport =>
                {
                    transport.Authentication(new ApiKey(elasticApiKey));
                    // Each request to Elasticsearch is bounded to 3 seconds.
                    transport.RequestTimeout(TimeSpan.FromSeconds(3));
                });

            // Initialized is set only after CreateLogger returns, so it reads true only when the
            // whole Elasticsearch path completed without throwing.
            Log.Logger = config.CreateLogger();
            Initialized = true;
        }
        catch
        {
            // Fallback: sem o Elastic disponível, o ELK fica inativo e os logs vão para o arquivo local
            var localLog = config.WriteTo.File(
            path: $"{localLogPath}\\{serviceName}.log",
            fileSizeLimitBytes: 1024 * 1024 * 1024, // Tamanho máximo por arquivo
            retainedFileCountLimit: 10,
            rollingInterval: RollingInterval.Day,
            rollOnFileSizeLimit: false,
            outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}"
            );
            // The file limit is 1024*1024*1024 bytes, which is 1 GiB. Because rollOnFileSizeLimit
            // is false, events past that size are dropped until the next daily roll. Only the 10
            // most recent daily files are kept.
            Log.Logger = localLog.CreateLogger();
        };
    }

    // ==========================================
    // LOGGING (MENSAGENS SIMPLES)
    // ==========================================

    /// <summary>
    /// Registra uma mensagem de log geral de nível informativo.
    /// </summary>
    /// <param name="messageTemplate">O template da mensagem de log correspondente.</param>
    /// <param name="propertyValues">Valores passados no método para serem utilizados no template.</param>
    /// <example>
    /// CustomObservability.LogInformation("Usuário {Id} acessou o sistema", userId);
    /// </example>
    public static void LogInformation(string messageTemplate, params object[] propertyValues)
    {
        Log.Information(messageTemplate, propertyValues);
    }

    /// <summary>
    /// Registra uma mensagem de log geral de nível de erro.
    /// </summary>
    /// <param name="messageTemplate">O template da mensagem de log correspondente.</param>
    /// <param name="propertyValues">Valores passados no método para serem utilizados no template.</param>
    /// <example>
    /// CustomObservability.LogError("Ocorreu um erro {Id} no sistema", code);
    /// </example>
    public static void LogError(string messageTemplate, params object[] propertyValues)
    {
        Log.Error(messageTemplate, propertyValues);
    }

    /// <summary>
    /// Registra uma warning log na mensagem de log.
    /// </summary>
    /// <param name="messageTemplate">O template da mensagem de log correspondente.</param>
    /// <param name="propertyValues">Valores passados no método para serem utilizados no template.</param>
    /// <example>
    /// CustomObservability.LogWarning("Crawler teve um warning com {Id} no sistema", code);
    /// </example>
    public static void LogWarning(string messageTemplate, params object[] propertyValues)
    {
        Log.Warning(messageTemplate, propertyValues);
    }

    // ==========================================
    // LOGGING DE EXCEPTIONS (WITH CONTEXT)
    // ==========================================

    /// <summary>
    /// Registra uma exceção com stack trace completo no nível de erro.
    /// </summary>
    /// <param name="ex">Exception como argumento.</param>
    /// <param name="messageTemplate">O template da mensagem de log correspondente.</param>
    /// <param name="propertyValues">Valores passados no método para serem utilizados no template.</param>
    /// <example>
    /// 
    /// try
    /// {
    /// Lógica aqui
    /// }
    /// catch(Exception ex) {
    /// CustomObservability.LogException(ex, "Erro na execução de método {Metodo}", nomeMetodo);
    /// }
    /// </example>
    public static void LogException(Exception ex, string messageTemplate, params object[] propertyValues)
    {
        Log.Error(ex, messageTemplate, propertyValues);
    }

    /// <summary>
    /// Registra uma exceção fatal que causa a indisponibilidade do serviço ou encerramento do processo.
    /// </summary>
    public static void LogFatal(Exception ex, string messageTemplate, params object[] propertyValues)
    {
        Log.Fatal(ex, messageTemplate, propertyValues);
    }

    // ==========================================
    // TELEMETRIA (STATS)
    // ==========================================
    /// <summary>
    /// Evento de uma forma geral, com correlação opcional por correlationId. Um exemplo com correlação automática é utilizando
    /// a classe TelemetryOperation a partir de
    /// using var operacao = CustomObservability.StartOperation("nome") com a chamada
    /// de operacao.TrackEvent( "nome evento" , new Dictionary&lt;string, object&gt; { { "chave", valor } }
    /// </summary>
    /// <param name="eventName">Nome do evento o qual passou pela execução.</param>
    /// <param name="properties">Propriedades que irão ser anotadas no log (passados na forma de Dictionary).</param>
    /// <param name="correlationId">Id de correlação opcional para correlacionar logs com métricas.</param>
    public static void TrackEvent(string eventName, Dictionary<string, object>? properties = null, string correlationId = null)
    {
        TrackEventInternal(eventName, correlationId, properties);
    }
    /// <summary>
    /// Registro de métricas de forma genérica, com correlação opcional.
    /// Métodos básicos para registrar métricas de performance, como tempo de resposta, tempo de execução, etc.
    /// </summary>
    /// <param name="metricName">Nome da métrica passada.</param>
    /// <param name="value">Valor da métrica passada.</param>
    /// <param name="unit">Unidade do valor passado.</param>
    /// <param name="correlationId">Id de correlação opcional para correlacionar logs com métricas.</param>
    public static void TrackMetric(string metricName, double value, string unit = null, string correlationId = null)
    {
        TrackMetricInternal(metricName, value, unit, correlationId);
    }

    /// <summary>
    /// Método que atua como um Wrapper por Composition para chamar o método TrackEvent passando o CorrelationId de forma
    /// automática.
    /// </summary>
    internal static void TrackEventInternal(string eventName, string correlationId, Dictionary<string, object>? properties)
    {
        // The using blocks remove these properties when the block ends, so they do not reach later
        // events on the same async flow.
        using (LogContext.PushProperty("event.type", "telemetry"))
        using (LogContext.PushProperty("event.name", eventName))
        using (LogContext.PushProperty("event.timestamp", DateTimeOffset.UtcNow))
        {
            // A null or empty id adds no correlationid property.
            if (!string.IsNullOrEmpty(correlationId))
            {
                LogContext.PushProperty("correlationid", correlationId);
            }
            if (properties != null)
            {
                foreach (var kvp in properties)
                {
                    // Each key becomes its own property. If a key matches event.type, event.name
                    // or event.timestamp, it is pushed after them onto the same context.
                    LogContext.PushProperty(kvp.Key, kvp.Value);
                }
            }
            // The event name is both pushed to the context and bound as the template argument, so
            // it shows in the rendered message too.
            Log.Information("[Telemetry] {event.name}", eventName);
        }
    }

    /// <summary>
    /// Wrapper que atua como por Composition para a chamada de TrackMetric passando o correlationId de forma automática.
    /// </summary>
    internal static void TrackMetricInternal(string metricName, double value, string unit, string correlationId)
    {
        using (LogContext.PushProperty("event.type", "metric"))
        using (LogContext.PushProperty("metric.name", metricName))
        using (LogContext.PushProperty("metric.value", value))
        using (LogContext.PushProperty("metric.unit", unit ?? "unit"))
        {
            if (!string.IsNullOrEmpty(correlationId))
            {
                LogContext.PushProperty("correlationid", correlationId);
            }
            Log.Information("[Metric] {metric.name}: {metric.value} {metric.unit}", metricName, value, unit ?? "unit");
        }
    }

    // ==========================================
    // OPERAÇÕES CORRELACIONADAS
    // ==========================================

    /// <summary>
    /// Inicia uma operação correlacionada que rastreia duração, logs e eventos sob um único CorrelationId.
    /// Ao dar Dispose, o tempo de execução é automaticamente calculado e reportado.
    /// </summary>
    /// <param name="operationName">Nome da operação.</param>
    /// <param name="correlationId">Id de correlação; se for null, um GUID é gerado internamente e disponibilizado na propriedade `CorrelationId`.</param>
    /// <returns>Uma instância de `TelemetryOperation` que deve conter um using (var operacao) {...}  em volta da parte da chamada de logging/telemetria
    /// </returns>
    public static TelemetryOperation StartOperation(string operationName, string correlationId = null)
    {
        return new TelemetryOperation(operationName, correlationId);
    }

    /// <summary>
    /// Adiciona uma propriedade global para todos os logs e métricas gerados após a chamada.
    /// </summary>
    /// <param name="propertyName">Nome da propriedade que foi acrescentada ao log.</param>
    /// <param name="value">Valor da propriedade que foi acrescentada ao log.</param>
    /// <example>CustomObservability.AddGlobalProperty("Version", "1.5.2");</example>
    public static void AddGlobalProperty(string propertyName, object value)
    {
        // GlobalLogContext properties reach every thread for events written after this call. They
        // are read by the FromGlobalLogContext enricher registered in Initialize.
        GlobalLogContext.PushProperty(propertyName, value);
    }

    /// <summary>
    /// Adiciona uma propriedade do tipo json para todos os logs e métricas gerados após a chamada.
    /// </summary>
    /// <param name="propertyName">Nome da propriedade que foi acrescentada ao log.</param>
    /// <param name="value">Valor da propriedade que foi acrescentada ao log.</param>
    public static void AddGlobalPropertyAsJson(string propertyName, object value)
    {
        // Passing true destructures the object into structured fields instead of storing its
        // ToString text.
        GlobalLogContext.PushProperty(propertyName, value, true);
    }

    /// <summary>
    /// Fecha a conexão de arquivos e serviços.
    /// </summary>
    public static void Flush()
    {
        // Buffered events for Elasticsearch or the file are written out here. Call this before the
        // process exits, or pending events can be lost.
        Log.CloseAndFlush();
    }
}

/// <summary>
/// Classe que representa uma operação correlacionada. IDisposable dispara a métrica de conclusão ao finalizar o escopo.
/// Todas as telemetrias registradas pela operação são correlacionadas pelo mesmo CorrelationId.
/// </summary>
public sealed class TelemetryOperation : IDisposable
{
    private readonly string _correlationId;
    private readonly string _operationName;
    private readonly DateTime _startTime;
    private bool _disposed;

    internal TelemetryOperation(string operationName, string correlationId = null)
    {
        // Format "N" yields 32 hex digits without hyphens.
        _correlationId = correlationId ?? Guid.NewGuid().ToString("N");
        _operationName = operationName;
        _startTime = DateTime.UtcNow;

        // This runs only after _correlationId and _operationName are assigned, because the
        // instance TrackEvent reads both. Otherwise the Started event would carry no correlation.
        TrackEvent($"{_operationName} [Started]",
        new Dictionary<string, object>
        {
            { "operation.name", _operationName }
        });
    }

    /// <summary>
    /// ID da operação correlacionada, para a qual foi atribuído no construtor.
    /// </summary>
    public string CorrelationId => _correlationId;

    /// <summary>
    /// Registra um evento associado ao CorrelationId automático da Operação.
    /// Atua como um Wrapper de composição para o CustomObservability.TrackEventInternal.
    /// </summary>
    public void TrackEvent(string eventName, Dictionary<string, object>? properties = null)
    {
        var props = properties ?? new Dictionary<string, object>();
        // operation.name is always overwritten with this operation's name, even if the caller
        // supplied that key.
        props["operation.name"] = _operationName;

        CustomObservability.TrackEventInternal(eventName, _correlationId, props);
    }

    /// <summary>
    /// Registra uma métrica (ex: Latência, Hits no BD) associada ao CorrelationId da Operação.
    /// Atua como um Wrapper de composição para o CustomObservability.TrackMetricInternal.
    /// </summary>
    public void TrackMetric(string metricName, double value, string unit = null)
    {
        CustomObservability.TrackMetricInternal(metricName, value, unit, _correlationId);
    }

    /// <summary>
    /// Finaliza a operação correlacionada, registrando o tempo total (Duration) como métrica e encerrando o escopo.
    /// Seu uso automático é via "using(var operacao = CustomObservability.StartOperation("NomeOperacao"))" que dispara automaticamente
    /// esse método de Dispose() quando for encerrada sua execução.
    /// </summary>
    public void Dispose()
    {
        // This guard makes a second Dispose a no-op, so the duration metric and the Completed
        // event are emitted only once.
        if (_disposed) return;
        _disposed = true;

        // Both instants are UTC, so a local clock change cannot distort the span. For example, a
        // start at 10:00:00.000 and an end at 10:00:01.250 give 1250 ms.
        double durationMs = (DateTime.UtcNow - _startTime).TotalMilliseconds;

        TrackMetric("OperationDuration", durationMs, "ms");

        // Completed is logged after the duration metric, so it is the last event of the operation.
        TrackEvent($"{_operationName} [Completed]");
    }
}
