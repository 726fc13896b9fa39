/*
 * Supplies loggers for the mobile app. Text-file settings labelled with the assembly version are
 * built once, on first use. Each CreateMobile call passes them along with the path set by
 * PrepareLogger.
 */
using System;
using System.Reflection;
using Consumer.CommonObjects.Logging;
using Consumer.Common.Logs;
using Consumer.Logs.Text;

namespace CALVONO.Consumer.Mobile.App_Code
{
    internal static class MobileLogging
    {
        private static readonly Lazy<TextFileSettings> settings = new Lazy<TextFileSettings>(() => TextFileFactory.CreateFileSettings("Versão: " + Assembly.GetExecutingAssembly().GetName().Version));

        private static string logPath = null;

        public static void PrepareLogger(string logpath)
        {
            // Until this runs, CreateMobile passes a null path.
            logPath = logpath;
        }

        public static ILogger CreateMobile()
        {
            return AppLogging.CreateMobile(settings.Value, logPath);
        }
    }
}
