/*
 * Maps one row keyed by a long CODIGO, with non-null DATAHORA, CODIGOPEDIDO and SERIE. It also has
 * nullable CODIGOSTATUS, MENSAGEM, CODIGONFCE and NROTENTATIVA, with navigation properties to
 * PEDIDOS and NFCE.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.SOLICEMICUPOMFISCAL")]
    public class SOLICEMICUPOMFISCAL
    {
        [Key]
        public long CODIGO { get; set; }

        public DateTime DATAHORA { get; set; }

        public int CODIGOPEDIDO { get; set; }

        public int SERIE { get; set; }

        public int? CODIGONUMERICOALEATORIO { get; set; }

        public DateTime? DATAHORAPROCESSAMENTO { get; set; }

        /// <summary>
        /// Same 10-character cap as ACAO in NFESOLICITACAO but without Required, so null passes
        /// validation here.
        /// </summary>
        [StringLength(10)]
        public string ACAO { get; set; }

        public short? CODIGOSTATUS { get; set; }

        [StringLength(255)]
        public string MENSAGEM { get; set; }

        public long? CODIGONFCE { get; set; }

        /// <summary>
        /// A nullable short: null is distinct from 0, and the upper bound is 32767.
        /// </summary>
        public short? NROTENTATIVA { get; set; }

        [StringLength(1)]
        public string ATIVO { get; set; }

        public virtual PEDIDOS PEDIDOS { get; set; }

        public virtual NFCE NFCE { get; set; }
    }
}
