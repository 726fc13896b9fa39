/*
 * Maps one row keyed by a long CODIGO. It has a required ACAO of up to 10 characters, a required
 * DATAHORA, an optional DATAHORAPROCESSAMENTO, and nullable codes beside the PEDIDOS and NFE
 * navigation properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.NFESOLICITACAO")]
    public class NFESOLICITACAO
    {
        [Key]
        public long CODIGO { get; set; }

        [Required]
        [StringLength(10)]
        public string ACAO { get; set; }

        /// <summary>
        /// Because DateTime is a value type, Required never fails here; an unset value is
        /// DateTime.MinValue and passes validation.
        /// </summary>
        [Required]
        public DateTime DATAHORA { get; set; }

        public DateTime? DATAHORAPROCESSAMENTO { get; set; }

        public int? CODIGOPEDIDO { get; set; }

        public short? SERIENF { get; set; }

        public int? CODIGONF { get; set; }

        public short? CODIGOSTATUS { get; set; }

        [StringLength(255)]
        public string MENSAGEM { get; set; }

        public long? CODIGONFE { get; set; }

        /// <summary>
        /// One character long; unlike the short flags in FORMASPAGAMENTO, ATIVO here is a string
        /// and may be null.
        /// </summary>
        [StringLength(1)]
        public string ATIVO { get; set; }

        public virtual PEDIDOS PEDIDOS { get; set; }

        public virtual NFE NFE { get; set; }
    }
}
