using CALVONO.Common.Extensions;
using System;
using System.IO;
using System.Text;

namespace Consumer.Logs.Text.Extensions
{
    public static class TextFileLoggerSettingsExtensions
    {
        /// <summary>Criar um nome de arquivo para logs baseado em timestamp em formato yyyymmdd_hhmmss.</summary> 
        private static string GetFileNameInternal(string filePath, string fileName, FileOccurrences occurence, DateTime dt, string additionalSuffix)
        {
            StringBuilder sb = new StringBuilder();
            string sufixo = null;
            // When FilePath is null, Path.Combine throws.
            sb.Append(Path.Combine(filePath, fileName));

            // With One, no date suffix is added, so the name stays fixed apart from any additional
            // suffix.
            if (occurence == FileOccurrences.Daily)
            {
                sufixo = dt.ToStringUniversalDate();
            }
            else if (occurence == FileOccurrences.Momentum)
            {
                sufixo = dt.ToStringUniversalDateTime();
            }
            else if (occurence == FileOccurrences.Monthly)
            {
                sufixo = dt.ToString("yyyy-MM");
            }

            // With One and a suffix, sufixo is null, so this yields a name like "name__x.txt",
            // with an empty date part.
            if (additionalSuffix != null)
            {
                sufixo = sufixo + "_" + additionalSuffix;
            }

            if (sufixo != null)
            {
                sb.Append("_");
                sb.Append(sufixo);
            }
            // The extension is always .txt, even for JSON content.
            sb.Append(".txt");
            return sb.ToString();
        }

        /// <summary>Criar um nome de arquivo para logs baseado em timestamp em formato yyyymmdd_hhmmss.</summary>  
        public static string GetFileName(this TextFileLoggerSettings self)
        {
            DateTime dt = DateTime.Now;
            return GetFileNameInternal(self.FilePath, self.FileName, self.Occurrence, dt, null);
        }

        /// <summary>Criar um nome de arquivo para logs baseado em timestamp em formato yyyymmdd_hhmmss.</summary>  
        public static string GetFileName(this TextFileLoggerSettings self, DateTime dt)
        {
            return GetFileNameInternal(self.FilePath, self.FileName, self.Occurrence, dt, null);
        }

        /// <summary>Criar um nome de arquivo para logs baseado no nome e data atual com sufixo definido.</summary> 
        public static string GetFileName(this TextFileLoggerSettings self, string suffix)
        {
            DateTime dt = DateTime.Now;
            return GetFileNameInternal(self.FilePath, self.FileName, self.Occurrence, dt, suffix);
        }

        /// <summary>Criar um nome de arquivo para logs baseado em timestamp em formato yyyymmdd_hhmmss.</summary> 
        public static string GetFileName(this FileOccurrences self, string filePath, string fileName)
        {
            DateTime dt = DateTime.Now;
            return GetFileNameInternal(filePath, fileName, self, dt, null);
        }
    }
}
