/*
 * Holds the settings that TextFileLogProvider reads. FilePath and FileName form the log file name,
 * Occurrence picks the date suffix, ContentType picks the formatter, and FileSettings adds initial
 * content and a size limit.
 */
using Consumer.Logs.LogProvider;
using Consumer.Logs.Text.Extensions;

namespace Consumer.Logs.Text
{
    public class TextFileLoggerSettings : ILoggerSettings
    {
        #region PROPERTIES    

        public string Id { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public FileOccurrences Occurrence { get; set; }

        public TextContentTypes ContentType { get; set; }

        ///<summary> Configurações adicionais do arquivo.</summary>
        public TextFileSettings FileSettings { get; set; }

        #endregion PROPERTIES    

        #region CONSTRUTOR

        /// <summary>
        /// Only Id is set here. Occurrence and ContentType keep their zero values, One and Plain,
        /// and FileSettings stays null, which the provider skips.
        /// </summary>
        public TextFileLoggerSettings(string id)
        {
            Id = id;
        }

        /// <summary>Construtor padrão.</summary>
        public TextFileLoggerSettings(string id, string name, string path) : this(id)
        {
            FileName = name;
            FilePath = path;
        }

        /// <summary>Construtor padrão.</summary>
        public TextFileLoggerSettings(string id, string name, string path, FileOccurrences occurrence) : this(id, name, path)
        {
            Occurrence = occurrence;
        }

        #endregion CONSTRUTOR
    }
}
