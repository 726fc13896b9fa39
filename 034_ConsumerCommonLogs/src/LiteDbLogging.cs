/*
 * Keeps four process-wide LiteDB log providers, each created on its first request with 30-day
 * retention and reused after that. GetProvider prepares the database and then clears older data,
 * so that cleanup runs once per provider, when it is first built.
 */
using Consumer.Logs.LiteDb;
using System;
namespace Consumer.Common.Logs {
    public class LiteDbLogging {
        private static LiteDbLogProvider consumerProvider;
        private static LiteDbLogProvider smartProvider;
        private static LiteDbLogProvider pedidoOnlineProvider;
        private static LiteDbLogProvider mobileProvider;
        private static LiteDbLogProvider GetProvider(LiteDbLoggerSettings settings) {
            // With DiasRetencao 30 the cutoff is today at midnight minus 30 days, which is then
            // passed to ClearDataBefore.
            var dataLimite = DateTime.Today.AddDays(settings.DiasRetencao * -1);
            LiteDbLogProvider provider = new LiteDbLogProvider(settings);
            provider.Prepare();
            provider.ClearDataBefore(dataLimite);
            return provider;
        }
        public static LiteDbLogProvider GetConsumerProvider() {
            if (consumerProvider == null) {
                // The consumer log always lives in PathHelper.LogFolder; unlike the others, this
                // getter takes no folder argument.
                consumerProvider = GetProvider(new LiteDbLoggerSettings("consumer-log") { FilePath = PathHelper.LogFolder, FileName = "Consumer-log.db", DiasRetencao = 30 });
            }
            return consumerProvider;
        }
        public static LiteDbLogProvider GetSmartDeliveryProvider(string appDataFolder = null) {
            if (smartProvider == null) {
                // appDataFolder matters only on the first call, and null selects
                // PathHelper.LogFolder. Later calls return the cached provider whatever folder
                // they pass.
                smartProvider = GetProvider(new LiteDbLoggerSettings("smartdelivery-log") { FilePath = appDataFolder ?? PathHelper.LogFolder, FileName = "SmartDelivery-log.db", DiasRetencao = 30 });
            }
            return smartProvider;
        }
        public static LiteDbLogProvider GetPedidoOnlineProvider(string appDataFolder = null) {
            if (pedidoOnlineProvider == null) {
                pedidoOnlineProvider = GetProvider(new LiteDbLoggerSettings("pedidoonline-log") { FilePath = appDataFolder ?? PathHelper.LogFolder, FileName = "PedidoOnline-log.db", DiasRetencao = 30 });
            }
            return pedidoOnlineProvider;
        }
        public static LiteDbLogProvider GetMobileProvider(string appDataFolder = null) {
            if (mobileProvider == null) {
                mobileProvider = GetProvider(new LiteDbLoggerSettings("mobile-log") { FilePath = appDataFolder ?? PathHelper.LogFolder, FileName = "Mobile-log.db", DiasRetencao = 30 });
            }
            return mobileProvider;
        }
    }
}
