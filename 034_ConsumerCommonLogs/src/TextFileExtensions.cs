/*
 * Builds JSON text-file log providers through TextFileFactory and prepares each one before
 * returning it. Overloads either use PathHelper.LogFolder as the path or take an explicit one, and
 * the logger variants return only the provider's Logger.
 */
using Consumer.CommonObjects.Logging;
using Consumer.Logs.Text;

namespace Consumer.Common.Logs
{
    public static class TextFileExtensions
    {
        #region Private Methods

        private static TextFileLogProvider CreateJsonProviderInternal(string prefix, string filePath, FileOccurrences occurences)
        {
            var provider = TextFileFactory.CreateTextJsonProvider(prefix, occurences, null, filePath);

            // Prepare is called before the provider is returned, so every public overload hands
            // out a provider that is already prepared.
            provider.Prepare();

            return provider;
        }

        #endregion Private Methods

        #region Public Methods

        public static TextFileLogProvider CreateTextJsonProvider(string prefix, FileOccurrences occurences)
        {
            // This overload has no path parameter and falls back to PathHelper.LogFolder.
            return CreateJsonProviderInternal(prefix, PathHelper.LogFolder, occurences);
        }

        public static TextFileLogProvider CreateTextJsonProvider(string prefix, FileOccurrences occurences, string filePath)
        {
            return CreateJsonProviderInternal(prefix, filePath, occurences);
        }

        public static ILogger CreateJsonLogger(string prefix, FileOccurrences occurences)
        {
            // Only the Logger is returned, and this class keeps no reference to the provider.
            return CreateJsonProviderInternal(prefix, PathHelper.LogFolder, occurences).Logger;
        }

        public static ILogger CreateJsonLogger(string prefix, FileOccurrences occurences, string filePath)
        {
            return CreateJsonProviderInternal(prefix, filePath, occurences).Logger;
        }

        #endregion Public Methods
    }
}
