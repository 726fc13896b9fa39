/*
 * Models a stored fiscal document XML record, holding its station, model, status, order link,
 * processing attempts and full file text. ChaveDocumentoFiscal identifies a note by access key
 * together with model.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels
{
    public class NFXml : INFXml
    {
        public long Codigo { get; set; }

        public DateTime InseridoEm { get; set; }

        public short CodigoEstacao { get; set; }

        public short ModeloDocumentoFiscal { get; set; }

        public short SituacaoNF { get; set; }

        [Required]
        [StringLength(255)]
        public string NomeArquivo { get; set; }

        public int? CodigoPedido { get; set; }

        public DateTime? ProcessadoEm { get; set; }

        public DateTime? UltimaTentativaEm { get; set; }

        /// <summary>
        /// Nullable, so a record with no attempt yet holds null rather than 0.
        /// </summary>
        public short? NumeroTentativa { get; set; }

        [StringLength(255)]
        public string Observacao { get; set; }

        /// <summary>
        /// Holds the whole file text; NFXmlInfo carries the same fields without it.
        /// </summary>
        public string ConteudoArquivo { get; set; }
    }

    /// <summary>
    /// Identifica uma nota pela chave de acesso e pelo modelo (NFC-e = 65, NF-e = 55).
    /// </summary>
    public class ChaveDocumentoFiscal
    {
        public string ChaveAcesso { get; set; }

        public short ModeloDocumentoFiscal { get; set; }

        /// <summary>
        /// Leaves ChaveAcesso null and the model 0 until they are assigned.
        /// </summary>
        public ChaveDocumentoFiscal()
        {
        }

        public ChaveDocumentoFiscal(string chaveAcesso, short modeloDocumentoFiscal)
        {
            ChaveAcesso = chaveAcesso;
            ModeloDocumentoFiscal = modeloDocumentoFiscal;
        }
    }
}
