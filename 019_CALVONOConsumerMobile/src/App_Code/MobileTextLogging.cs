/*
 * Stores a log path once, then builds mobile loggers whose file settings carry the executing
 * assembly's version text.
 */
namespace CALVONO.Consumer.Mobile.App_Code {
    using System.Reflection;

    using global::Consumer.Common.Logs;
    using global::Consumer.CommonObjects.Logging;

    internal static class MobileTextLogging {
        private static string logPath;

        public static void PrepareLogger(string logpath) {
            logPath = logpath;
        }

        public static ILogger CreateMobile() {

            // Passes null as the path unless PrepareLogger ran first.
            return TextLogging.CreateMobile(TextFileFactory.CreateFileSettings("Versão: " + Assembly.GetExecutingAssembly().GetName().Version.ToString()), logPath);
        }
    }
}
