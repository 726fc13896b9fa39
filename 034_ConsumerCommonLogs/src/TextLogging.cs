/*
 * Hands out text-file loggers from a process-wide cache that holds one provider per log file name,
 * so every caller asking for the same file shares one provider. Each public method fixes a file
 * name and a rotation value and passes the caller's settings to GetOrCreate or
 * GetOrCreateProvider. Those helpers look the name up in the shared dictionary and ask
 * TextFileFactory for a new provider only when the name is absent. Most methods return the
 * provider's ILogger, while the Ag- methods return the TextFileLogProvider itself. The cache key
 * is only the file name, so the settings, rotation and path from the first call for a name are the
 * ones that stick.
 */
using System.Collections.Concurrent;
using Consumer.CommonObjects.Logging;
using Consumer.Logs;
using Consumer.Logs.Text;

namespace Consumer.Common.Logs
{
    public class TextLogging
    {
        /// <summary>
        /// Keyed by the bare file name with the default ordinal, case-sensitive string comparer, so
        /// "Test.log" and "test.log" would be separate entries. Nothing in this class removes
        /// entries, so a provider lives for the rest of the process once it is created.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TextFileLogProvider> _providers =
            new ConcurrentDictionary<string, TextFileLogProvider>();

        /// <summary>
        /// GetOrAdd returns an existing provider untouched and ignores the occurrence and settings
        /// passed now. For example, CreateTest(a) followed by CreateTest(b) yields the provider
        /// built with a both times. When first calls race, the factory lambda may run more than
        /// once, but only one result is stored and returned to all callers.
        /// </summary>
        private static TextFileLogProvider GetOrCreateProvider(string fileName, FileOccurrences occurrence, TextFileSettings settings)
        {
            return _providers.GetOrAdd(fileName, _ => TextFileFactory.CreateTextJsonProvider(fileName, occurrence, settings));
        }

        /// <summary>
        /// Shares the dictionary and key scheme with the overload above, so filePath only matters
        /// on the first request for a name. A later call with a different path gets the provider
        /// made with the earlier path.
        /// </summary>
        private static TextFileLogProvider GetOrCreateProvider(string fileName, FileOccurrences occurrence, TextFileSettings settings, string filePath)
        {
            return _providers.GetOrAdd(fileName, _ => TextFileFactory.CreateTextJsonProvider(fileName, occurrence, settings, filePath));
        }

        /// <summary>
        /// Calls GetLogger on the cached provider each time, so repeated requests for one file name
        /// all go through the same provider.
        /// </summary>
        private static ILogger GetOrCreate(string fileName, FileOccurrences occurrence, TextFileSettings settings)
        {
            return GetOrCreateProvider(fileName, occurrence, settings).GetLogger();
        }

        public static ILogger CreateTest(TextFileSettings settings) =>
            GetOrCreate("Test.log", FileOccurrences.Daily, settings);

        public static ILogger CreateInstalador(TextFileSettings settings) =>
            GetOrCreate("Instalador.log", FileOccurrences.Daily, settings);

        public static ILogger CreateProfiler(TextFileSettings settings) =>
            GetOrCreate("Profiler.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateFbError(TextFileSettings settings) =>
            GetOrCreate("FbError.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerTotem(TextFileSettings settings) =>
            GetOrCreate("ConsumerTotem.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateDbUtils(TextFileSettings settings) =>
            GetOrCreate("DbUtils.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateUtilitario(TextFileSettings settings) =>
            GetOrCreate("Utilitario.log", FileOccurrences.Daily, settings);

        /// <summary>
        /// The file written is ApiParceiro.log, which is not derived from the method name, so
        /// search by the file name when tracing this output.
        /// </summary>
        public static ILogger CreateDeliveryCustom(TextFileSettings settings) =>
            GetOrCreate("ApiParceiro.log", FileOccurrences.Monthly, settings);

        /// <summary>
        /// The file name here also differs from the method name, so search by the literal file name
        /// when tracing this output.
        /// </summary>
        public static ILogger CreateDidi(TextFileSettings settings) =>
            GetOrCreate("99Food.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateIFood(TextFileSettings settings) =>
            GetOrCreate("iFood.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateKeeta(TextFileSettings settings) =>
            GetOrCreate("Keeta.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateMeldaNia(TextFileSettings settings) =>
            GetOrCreate("MeldaNia.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateOpenDelivery(TextFileSettings settings) =>
            GetOrCreate("OpenDelivery.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateAgent(TextFileSettings settings) =>
            GetOrCreate("Agent.log", FileOccurrences.Monthly, settings);

        /// <summary>
        /// From here through CreateAgentProcessamento the methods return the provider rather than a
        /// logger, so callers must call GetLogger or use the provider's other members themselves.
        /// They still share the same cache and first-call-wins rule.
        /// </summary>
        public static TextFileLogProvider CreateAgentAppEntregadorNotification(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-AppEntregadorNotification.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentAppEntregadorSync(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-AppEntregadorSync.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentConnectSync(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-ConnectSync.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentConsolidacaoSync(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-Consolidacao.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentCrmSync(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-Crm.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentDbBackupUpload(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-DbBackupUpload.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentFileBackupUpload(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-FileBackupUpload.log", FileOccurrences.Monthly, settings);

        /// <summary>
        /// Named Get rather than Create but behaves like its neighbours: it creates the provider on
        /// the first call and returns the cached one afterwards.
        /// </summary>
        public static TextFileLogProvider GetAgentFiscalXml(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-FiscalXml.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentImpressao(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-Impressao.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentLimpeza(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-Limpeza.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentMonitoramento(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-Monitoramento.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentNotificacao(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-Notificacao.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentPedidoOnlineEnvio(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-PedidoOnlineEnvio.log", FileOccurrences.Monthly, settings);

        public static TextFileLogProvider CreateAgentProcessamento(TextFileSettings settings) =>
            GetOrCreateProvider("Ag-Processamento.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumer(TextFileSettings settings) =>
            GetOrCreate("Consumer.log", FileOccurrences.Monthly, settings);

        /// <summary>
        /// Uses Daily rotation, unlike the surrounding Consumer loggers, which pass Monthly.
        /// </summary>
        public static ILogger CreateConsumerAppEntregadorNotification(TextFileSettings settings) =>
            GetOrCreate("Con-AppEntregadorNotification.log", FileOccurrences.Daily, settings);

        public static ILogger CreateConsumerNotificacao(TextFileSettings settings) =>
            GetOrCreate("Con-Notificacao.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerDeliveryHub(TextFileSettings settings) =>
            GetOrCreate("DeliveryHub.log", FileOccurrences.Monthly, settings);

        /// <summary>
        /// The only logger here that passes FileOccurrences.One; the value goes straight to the
        /// factory on the first call for Eventos.log.
        /// </summary>
        public static ILogger CreateConsumerEventos(TextFileSettings settings) =>
            GetOrCreate("Eventos.log", FileOccurrences.One, settings);

        public static ILogger CreateConsumerWhatsAppBot(TextFileSettings settings) =>
            GetOrCreate("WhatsAppBot.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerFiscalComponente(TextFileSettings settings) =>
            GetOrCreate("FiscalComponente.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerPedidoOnline(TextFileSettings settings) =>
            GetOrCreate("PedidoOnline.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerFilaMeldaNia(TextFileSettings settings) =>
            GetOrCreate("FilaPedidosMeldaNia.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerFilaDeliveryHub(TextFileSettings settings) =>
            GetOrCreate("FilaPedidosDeliveryHub.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerFilaDeliveryCustom(TextFileSettings settings) =>
            GetOrCreate("FilaPedidosDeliveryCustom.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerFilaDidi(TextFileSettings settings) =>
            GetOrCreate("FilaPedidosDidi.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerFilaOpenDelivery(TextFileSettings settings) =>
            GetOrCreate("FilaPedidosOpenDelivery.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateConsumerFilaKeeta(TextFileSettings settings) =>
            GetOrCreate("FilaPedidosKeeta.log", FileOccurrences.Monthly, settings);

        public static ILogger CreateBot(TextFileSettings settings) =>
            GetOrCreate("Bot.log", FileOccurrences.Monthly, settings);

        /// <summary>
        /// The only entry point that supplies a log path. Because the cache key is just
        /// "Mobile.log", the first logPath given is kept for the whole process and later paths are
        /// ignored. The provider is then unwrapped to a logger through GetLogger, matching the
        /// ILogger-returning methods above.
        /// </summary>
        public static ILogger CreateMobile(TextFileSettings settings, string logPath) =>
            GetOrCreateProvider("Mobile.log", FileOccurrences.Monthly, settings, logPath).GetLogger();
    }
}
