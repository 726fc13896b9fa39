using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Order imported from the MeldaNia delivery platform, linked to a local order once
    /// CODIGOPEDIDOCONSUMER is set.
    /// </summary>
    [Table("Firebird.MELDANIAPEDIDO")]
    public class MELDANIAPEDIDO
    {
        /// <summary>
        /// Código do pedido MeldaNia
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long CODIGOPEDIDOMELDANIA { get; set; }

        [Required]
        [StringLength(255)]
        public string GUIDPEDIDOMELDANIA { get; set; }

        public int? CODIGOPEDIDOCONSUMER { get; set; }

        /// <summary>
        /// Status do pedido MeldaNia
        /// </summary>
        [StringLength(255)]
        public string STATUS { get; set; }

        /// <summary>
        /// Raw order payload with no length limit.
        /// </summary>
        public string JSON { get; set; }

        /// <summary>
        /// Status da integração dos itens
        /// </summary>
        [StringLength(50)]
        public string STATUSITENS { get; set; }

        /// <summary>
        /// Observação retornada da MeldaNia
        /// </summary>
        [StringLength(255)]
        public string OBSERVACOES { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public virtual PEDIDOS PEDIDOS { get; set; }
    }
}
