/*
 * Hands out one shared logger per log file name, creating it on the first request and returning
 * the same instance after that. Each public method fixes a file name and a rotation occurrence and
 * passes them, with the caller's settings, to GetOrCreateCombinado, which wraps a cached
 * TextFileLogProvider in a CombinedLogger. Only CreateDbUtils returns the provider's own logger
 * instead. Both caches are static ConcurrentDictionary instances keyed by file name alone, so the
 * settings, occurrence and folder sent with the first request for a name stay in force for the
 * life of the process.
 */
using Consumer.CommonObjects.Logging;
using Consumer.Logs.Text;
using System.Collections.Concurrent;
namespace Consumer.Common.Logs {
    public class AppLogging {
        /// <summary>
        /// Text providers keyed by file name. Both the combined-logger path and the plain-logger
        /// path read this cache, so one name never gets two cached providers.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TextFileLogProvider> _providers = new ConcurrentDictionary<string, TextFileLogProvider>();
        /// <summary>
        /// Combined loggers keyed by file name, each wrapping the provider cached under the same
        /// name in _providers. Nothing removes entries, so a logger lives until the process ends.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ILogger> _combinados = new ConcurrentDictionary<string, ILogger>();
        /// <summary>
        /// Returns the provider cached under fileName, or builds one in the default log folder
        /// through TextFileFactory. The factory lambda runs only on a miss, so occurrence and
        /// settings passed on a hit are ignored. Under concurrent first calls, ConcurrentDictionary
        /// may run the lambda more than once, but it keeps and returns a single result.
        /// </summary>
        private static TextFileLogProvider GetOrCreateProvider(string fileName, FileOccurrences occurrence, TextFileSettings settings) {
            return _providers.GetOrAdd(fileName, _ =>
                TextFileFactory.CreateTextJsonProvider(fileName, occurrence, settings)
            );
        }
        /// <summary>
        /// Works like the overload above, except that a new provider is placed in filePath instead
        /// of the default folder. The key is still only fileName, so a name already cached by
        /// either overload returns that provider whatever filePath is passed.
        /// </summary>
        private static TextFileLogProvider GetOrCreateProvider(string fileName, FileOccurrences occurrence, TextFileSettings settings, string filePath) {
            return _providers.GetOrAdd(fileName, _ =>
                TextFileFactory.CreateTextJsonProvider(fileName, occurrence, settings, filePath)
            );
        }
        /// <summary>
        /// Returns the logger exposed by the provider itself rather than a CombinedLogger, and
        /// caches only the provider. Whether repeated calls get the same logger object depends on
        /// GetLogger.
        /// </summary>
        private static ILogger GetOrCreate(string fileName, FileOccurrences occurrence, TextFileSettings settings) {
            return GetOrCreateProvider(fileName, occurrence, settings).GetLogger();
        }
        /// <summary>
        /// Caches the CombinedLogger per file name. On a miss it resolves the provider through
        /// GetOrCreateProvider, so a name first used through GetOrCreate would have that same
        /// provider reused here.
        /// </summary>
        private static ILogger GetOrCreateCombinado(string fileName, FileOccurrences occurrence, TextFileSettings settings) {
            return _combinados.GetOrAdd(fileName, _ =>
                new CombinedLogger(GetOrCreateProvider(fileName, occurrence, settings))
            );
        }
        /// <summary>
        /// Forwards filePath to the provider factory. As with the default-folder variant, only the
        /// first request for a name decides the folder.
        /// </summary>
        private static ILogger GetOrCreateCombinado(string fileName, FileOccurrences occurrence, TextFileSettings settings, string filePath) {
            return _combinados.GetOrAdd(fileName, _ =>
                new CombinedLogger(GetOrCreateProvider(fileName, occurrence, settings, filePath))
            );
        }
        /// <summary>
        /// Uses Daily, like Instalador, Utilitario and Con-AppEntregadorNotification. Eventos uses
        /// One, and every other file here is Monthly.
        /// </summary>
        public static ILogger CreateTest(TextFileSettings settings) {
            return GetOrCreateCombinado("Test.log", FileOccurrences.Daily, settings);
        }
        public static ILogger CreateInstalador(TextFileSettings settings) {
            return GetOrCreateCombinado("Instalador.log", FileOccurrences.Daily, settings);
        }
        public static ILogger CreateProfiler(TextFileSettings settings) {
            return GetOrCreateCombinado("Profiler.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateFbError(TextFileSettings settings) {
            return GetOrCreateCombinado("FbError.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerTotem(TextFileSettings settings) {
            return GetOrCreateCombinado("ConsumerTotem.log", FileOccurrences.Monthly, settings);
        }
        /// <summary>
        /// The only entry point that goes through GetOrCreate. Its logger is therefore not wrapped
        /// in CombinedLogger and skips that class's observability forwarding.
        /// </summary>
        public static ILogger CreateDbUtils(TextFileSettings settings) {
            return GetOrCreate("DbUtils.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateUtilitario(TextFileSettings settings) {
            return GetOrCreateCombinado("Utilitario.log", FileOccurrences.Daily, settings);
        }
        /// <summary>
        /// The file written is ApiParceiro.log, which is not derived from the method name.
        /// </summary>
        public static ILogger CreateDeliveryCustom(TextFileSettings settings) {
            return GetOrCreateCombinado("ApiParceiro.log", FileOccurrences.Monthly, settings);
        }
        /// <summary>
        /// Writes to 99Food.log.
        /// </summary>
        public static ILogger CreateDidi(TextFileSettings settings) {
            return GetOrCreateCombinado("99Food.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateIFood(TextFileSettings settings) {
            return GetOrCreateCombinado("iFood.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateKeeta(TextFileSettings settings) {
            return GetOrCreateCombinado("Keeta.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateMeldaNia(TextFileSettings settings) {
            return GetOrCreateCombinado("MeldaNia.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateOpenDelivery(TextFileSettings settings) {
            return GetOrCreateCombinado("OpenDelivery.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgent(TextFileSettings settings) {
            return GetOrCreateCombinado("Agent.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentAppEntregadorNotification(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-AppEntregadorNotification.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentAppEntregadorSync(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-AppEntregadorSync.log", FileOccurrences.Monthly, settings);
        }
        /// <summary>
        /// Writes to Ag-CatalogoOnline.log, whose name differs from the method's.
        /// </summary>
        public static ILogger CreateAgentCardapioOnline(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-CatalogoOnline.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentConnectSync(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-ConnectSync.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentConsolidacaoSync(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-Consolidacao.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentCrmSync(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-Crm.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentDbBackupUpload(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-DbBackupUpload.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentFileBackupUpload(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-FileBackupUpload.log", FileOccurrences.Monthly, settings);
        }
        /// <summary>
        /// Named Get rather than Create, but it likewise returns the cached combined logger for
        /// Ag-FiscalXml.log.
        /// </summary>
        public static ILogger GetAgentFiscalXml(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-FiscalXml.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentImpressao(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-Impressao.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentLimpeza(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-Limpeza.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentMonitoramento(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-Monitoramento.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentNotificacao(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-Notificacao.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentPedidoOnlineEnvio(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-PedidoOnlineEnvio.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateAgentProcessamento(TextFileSettings settings) {
            return GetOrCreateCombinado("Ag-Processamento.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumer(TextFileSettings settings) {
            return GetOrCreateCombinado("Consumer.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerAppEntregadorNotification(TextFileSettings settings) {
            return GetOrCreateCombinado("Con-AppEntregadorNotification.log", FileOccurrences.Daily, settings);
        }
        public static ILogger CreateConsumerNotificacao(TextFileSettings settings) {
            return GetOrCreateCombinado("Con-Notificacao.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerDeliveryHub(TextFileSettings settings) {
            return GetOrCreateCombinado("DeliveryHub.log", FileOccurrences.Monthly, settings);
        }
        /// <summary>
        /// The only file here whose occurrence is neither Daily nor Monthly.
        /// </summary>
        public static ILogger CreateConsumerEventos(TextFileSettings settings) {
            return GetOrCreateCombinado("Eventos.log", FileOccurrences.One, settings);
        }
        public static ILogger CreateConsumerWhatsAppBot(TextFileSettings settings) {
            return GetOrCreateCombinado("WhatsAppBot.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerFiscalComponente(TextFileSettings settings) {
            return GetOrCreateCombinado("FiscalComponente.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerPedidoOnline(TextFileSettings settings) {
            return GetOrCreateCombinado("PedidoOnline.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerFilaMeldaNia(TextFileSettings settings) {
            return GetOrCreateCombinado("FilaPedidosMeldaNia.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerFilaDeliveryHub(TextFileSettings settings) {
            return GetOrCreateCombinado("FilaPedidosDeliveryHub.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerFilaDeliveryCustom(TextFileSettings settings) {
            return GetOrCreateCombinado("FilaPedidosDeliveryCustom.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerFilaDidi(TextFileSettings settings) {
            return GetOrCreateCombinado("FilaPedidosDidi.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerFilaOpenDelivery(TextFileSettings settings) {
            return GetOrCreateCombinado("FilaPedidosOpenDelivery.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateConsumerFilaKeeta(TextFileSettings settings) {
            return GetOrCreateCombinado("FilaPedidosKeeta.log", FileOccurrences.Monthly, settings);
        }
        public static ILogger CreateBot(TextFileSettings settings) {
            return GetOrCreateCombinado("Bot.log", FileOccurrences.Monthly, settings);
        }
        /// <summary>
        /// The only method that lets the caller choose the folder. logPath takes effect only while
        /// Mobile.log is not yet cached, so a later call with a different path still gets the
        /// logger in the first folder.
        /// </summary>
        public static ILogger CreateMobile(TextFileSettings settings, string logPath) {
            return GetOrCreateCombinado("Mobile.log", FileOccurrences.Monthly, settings, logPath);
        }
    }
}
