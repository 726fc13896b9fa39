/*
 * Entity for Firebird.PEDIDOUTM, holding a SOURCE, MEDIUM and CAMPAIGN string for a single PEDIDOS
 * reference.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PEDIDOUTM")]
    public partial class PEDIDOUTM
    {
        /// <summary>
        /// DatabaseGenerated None means nothing generates this key; the caller must set it, and two
        /// rows with the same value clash on the key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOPEDIDO { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        /// <summary>
        /// Required, so of the three strings only MEDIUM and CAMPAIGN may be left null.
        /// </summary>
        [Required]
        [StringLength(100)]
        public string SOURCE { get; set; }
        [StringLength(100)]
        public string MEDIUM { get; set; }
        [StringLength(150)]
        public string CAMPAIGN { get; set; }
    
        public virtual PEDIDOS PEDIDOS { get; set; }
    }
    
}
