/*
 * Holds per-station settings: a short station code, the capture point ID and a data directory.
 * Each property is labelled by a Description attribute.
 */
using System.ComponentModel;

namespace Consumer.Services.Tef
{
    public class ConfigTefPayGoEstacaoViewModel
    {
        [Description("Estação (computador) onde o ponto de captura está instalado")]
        public short CodigoEstacao { get; set; }

        [Description("ID do Ponto de Captura")]

        public string PontoCaptura { get; set; }

        [Description("Diretório para armazenamento dos dados")]
        public string Diretorio { get; set; }
    }
}
