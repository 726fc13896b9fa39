using System;

namespace Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels
{
    /// <summary>
    /// Projeção mínima de NFXml, sem o conteúdo do arquivo.
    /// </summary>
    public class NFXmlRegistroGeracao
    {
        /// <summary>
        /// Carries no file content, so lists of records stay light to load.
        /// </summary>
        public long Codigo { get; set; }

        public string ChaveAcesso { get; set; }

        public string NomeArquivo { get; set; }

        public short? NumeroTentativa { get; set; }

        public DateTime? ProcessadoEm { get; set; }
    }
}
