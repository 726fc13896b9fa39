/*
 * Maps the IFOODPEDIDOITENS table in schema Firebird to an item entity with external code, name,
 * quantity, price, observations and status. It links to an IFOODPEDIDO, to an ITENSPEDIDO, and to
 * other rows of this same table through IFOODPEDIDOITENS1 and IFOODPEDIDOITENS2.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace CALVONO.Consumer.Data.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Firebird.IFOODPEDIDOITENS")]
    public partial class IFOODPEDIDOITENS
    {
        /// <summary>
        /// The self-referencing collection starts empty, so items can be attached to a new instance
        /// before saving.
        /// </summary>
        public IFOODPEDIDOITENS()
        {
            IFOODPEDIDOITENS1 = new HashSet<IFOODPEDIDOITENS>();
        }

        [Key]
        public int CODIGO { get; set; }

        /// <summary>
        /// A required string of up to 255 characters; null or empty fails validation.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string CODIGOPEDIDOIFOOD { get; set; }

        public int? CODIGOPAI { get; set; }

        public int? CODIGOITEMPEDIDO { get; set; }

        [StringLength(50)]
        public string EXTERNALCODE { get; set; }

        [StringLength(255)]
        public string NAME { get; set; }

        public decimal? QUANTITY { get; set; }

        public decimal? PRICE { get; set; }

        [StringLength(255)]
        public string OBSERVATIONS { get; set; }

        [StringLength(50)]
        public string STATUS { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public virtual IFOODPEDIDO IFOODPEDIDO { get; set; }

        public virtual ICollection<IFOODPEDIDOITENS> IFOODPEDIDOITENS1 { get; set; }

        public virtual IFOODPEDIDOITENS IFOODPEDIDOITENS2 { get; set; }

        public virtual ITENSPEDIDO ITENSPEDIDO { get; set; }
    }
}
