/*
 * Three data shapes: a per-document record with its XML path, the fields used to validate XML, and
 * search options holding a count, an optional last code and a start date.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Fiscal.NFeNFCeModels
{
    public class NFInfoConsolidacao
    {
        public long Codigo { get; set; }
        public DateTime? EmitidaEm { get; set; }
        public string ChaveAcesso { get; set; }
        public short? CodigoEstacao { get; set; }
        public bool? ArquivoCopiado { get; set; }
        public string CaminhoXml { get; set; }
    }

    public class NFInfoValidacaoXml
    {
        public long Codigo { get; set; }
        public string ChaveAcesso { get; set; }
        public short ModeloDocumentoFiscal { get; set; }
        public short SituacaoNF { get; set; }
        public DateTime? EmitidaEm { get; set; }
    }

    public class PesquisaConsolidacaoOpcoes
    {
        public int Quantidade { get; set; }
        /// <summary>
        /// Nullable so a search can start without a code; EmissaoPartirDe cannot be null and
        /// defaults to DateTime.MinValue.
        /// </summary>
        public long? UltimoCodigo { get; set; }
        public DateTime EmissaoPartirDe { get; set; }
    }
}
