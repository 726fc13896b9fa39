using Consumer.Logs.LogProvider;

namespace Consumer.Logs.LiteDb
{
    /// <summary>
    /// Arquivo do banco LiteDB de um log e por quantos dias os registros são mantidos.
    /// </summary>
    public class LiteDbLoggerSettings : ILoggerSettings
    {
        public string Id { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
        /// <summary>Dias de registros mantidos na limpeza feita por quem cria o provedor.</summary>
        public int DiasRetencao { get; set; }

        public LiteDbLoggerSettings(string id)
        {
            Id = id;
        }
    }
}
