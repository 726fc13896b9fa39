/*
 * Mirrors NFXml field for field but leaves out ConteudoArquivo, so the record's details can be
 * handled without its file text; both classes implement INFXml.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels
{
    public class NFXmlInfo : INFXml
    {
        public long Codigo { get; set; }

        public DateTime InseridoEm { get; set; }

        public short CodigoEstacao { get; set; }

        public short ModeloDocumentoFiscal { get; set; }

        public short SituacaoNF { get; set; }

        /// <summary>
        /// Required and capped at 255 characters, as in NFXml.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string NomeArquivo { get; set; }

        public int? CodigoPedido { get; set; }

        public DateTime? ProcessadoEm { get; set; }

        public DateTime? UltimaTentativaEm { get; set; }

        public short? NumeroTentativa { get; set; }

        [StringLength(255)]
        public string Observacao { get; set; }
    }
}
