namespace Consumer.Logs.Text.Extensions
{
    public static class TextFileLogProviderExtensions
    {
        /// <summary>Teste para ver se mudou o dia para criar um novo arquivo.</summary>
        public static bool CheckAnotherDate(this TextFileLogProvider logProvider)
        {
            bool response = false;

            // CreatedAt includes the time of day, so it equals Today only at midnight exactly, and
            // this almost always returns true.
            if (logProvider == null || logProvider.CreatedAt != System.DateTime.Today)
            {
                response = true;
            }
            return response;
        }

        /// <summary>Teste para ver o tamanho do arquivo não ultrapassou um limite em MB.</summary>
        public static bool CheckMaxSize(this TextFileLogProvider logProvider, int maxSizeMB)
        {
            bool response = false;
            long size = TextFileUtils.GetFileSize(logProvider.FileNamePath);
            // A file of size zero or -1 is never reported as too large. For example, with a limit
            // of 5, 5.0 MB already counts as reaching it.
            if (size > 0 && TextFileUtils.ConvertToMb(size) >= maxSizeMB)
            {
                response = true;
            }
            return response;
        }

        /// <summary>Teste para ver o tamanho do arquivo não ultrapassou um limite em MB.</summary>
        public static bool CheckMaxSize(string filePath, int maxSizeMB)
        {
            bool response = false;
            long size = TextFileUtils.GetFileSize(filePath);
            if (size > 0 && TextFileUtils.ConvertToMb(size) >= maxSizeMB)
            {
                response = true;
            }
            return response;
        }
    }
}
