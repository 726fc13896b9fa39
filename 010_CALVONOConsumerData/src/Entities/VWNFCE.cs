/*
 * Maps rows of the source named in its Table attribute to a flat EF entity keyed by the long
 * CODIGO, with no navigation properties and an empty constructor. It mixes non-null ints with
 * nullable shorts, dates and descriptive strings. Every StringLength cap is checked only when EF
 * validates an entity being saved.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.VWNFCE")]
    public class VWNFCE
    {
        public VWNFCE()
        {
        }

        [Key]
        public long CODIGO { get; set; }

        public int PEDIDO { get; set; }

        public int CODIGONUMERICOALEATORIO { get; set; }

        public int SERIE { get; set; }

        public int NUMERO { get; set; }

        /// <summary>
        /// Capped at 44 characters; a 45-character value fails EF validation on SaveChanges under
        /// default settings.
        /// </summary>
        [StringLength(44)]
        public string CHAVEACESSO { get; set; }

        public short? SITUACAONFCE { get; set; }

        [StringLength(255)]
        public string JUSTIFICATIVACANCELAMENTO { get; set; }

        public long? PROTOCOLOCANCELAMENTO { get; set; }

        public DateTime? DATAHORAEMISSAO { get; set; }

        public DateTime? DATAFECHAMENTO { get; set; }

        public short? TIPODOCUMENTODESTINATARIO { get; set; }

        [StringLength(20)]
        public string NUMERODOCUMENTODESTINATARIO { get; set; }

        [StringLength(50)]
        public string SITUACAODESCRICAO { get; set; }

        [StringLength(255)]
        public string TIPODOCUMENTODESTINATARIONOME { get; set; }

        /// <summary>
        /// A non-null int, so each row read must supply a value. A null in the source column makes
        /// EF's materialization throw an InvalidOperationException.
        /// </summary>
        public int PENDSOLICPGTOFISCAL { get; set; }
    }
}
