/*
 * Maps an invoice row of the Firebird NFE table. It holds the issue time, series and number, the
 * 44-character access key, the value, the recipient document and the cancellation data. It also
 * links to the order, the situation, the recipient document type, NFINFO and the SOLICNFINFO
 * entries. The constructor starts SOLICNFINFO as an empty set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.NFE")]
    public class NFE
    {
        public NFE()
        {
            // Starts empty, so entries can be added before the invoice is saved.
            this.SOLICNFINFO = new HashSet<SOLICNFINFO>();
        }

        [Key]
        public long CODIGO { get; set; }
        [Required]
        public System.DateTime DATAHORAEMISSAO { get; set; }
        /// <summary>
        /// Nullable, so an invoice row can exist with no order linked through PEDIDOS.
        /// </summary>
        public Nullable<int> CODIGOPEDIDO { get; set; }
        [Required]
        public short CODIGOSITUACAO { get; set; }
        [Required]
        public short SERIE { get; set; }
        [Required]
        public int NUMERO { get; set; }
        /// <summary>
        /// The access key is required and limited to 44 characters.
        /// </summary>
        [Required]
        [StringLength(44)]
        public string CHAVEACESSO { get; set; }
        [Required]
        public decimal VALOR { get; set; }
        [Required]
        public short CODIGOTIPODOCUMENTO { get; set; }
        [Required]
        [StringLength(20)]
        public string NUMERODOCUMENTODESTINATARIO { get; set; }
        [StringLength(255)]
        public string JUSTIFICATIVACANCELAMENTO { get; set; }
        public Nullable<long> PROTOCOLOCANCELAMENTO { get; set; }
        public Nullable<int> CODIGONUMERICOALEATORIO { get; set; }
        public Nullable<long> CODNFINFO { get; set; }
        public virtual PEDIDOS PEDIDOS { get; set; }
        public virtual SITUACAONFCE SITUACAONFCE { get; set; }
        public virtual TIPODOCUMENTODESTINATARIO TIPODOCUMENTODESTINATARIO { get; set; }
        public virtual NFINFO NFINFO { get; set; }
        public virtual ICollection<SOLICNFINFO> SOLICNFINFO { get; set; }
        public string NUMEROPROTOCOLO { get; set; }
        public short? CODIGOESTACAO { get; set; }
        /// <summary>
        /// A one-character column.
        /// </summary>
        [StringLength(1)]
        public string ARQUIVOCOPIADO { get; set; }
        public DateTime? CONSOLIDADOEM { get; set; }
        [StringLength(400)]
        public string CAMINHOXML { get; set; }
    }
}
