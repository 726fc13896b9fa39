/*
 * Entity for Firebird.PEDIDOORIGEM: an int key, a required description of at most 200 characters
 * and insert and delete timestamps, along with the PEDIDOS and ITENSPEDIDO rows that reference it.
 * The constructor seeds both collections as empty sets.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PEDIDOORIGEM")]
    public partial class PEDIDOORIGEM
    {
        public PEDIDOORIGEM()
        {
            this.PEDIDOS = new HashSet<PEDIDOS>();
            this.ITENSPEDIDO = new HashSet<ITENSPEDIDO>();
        }
    
        [Key]
        public int CODIGO { get; set; }
        [Required]
        [StringLength(200)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// Not nullable, so an instance saved without setting it stores DateTime.MinValue;
        /// DATADELETE may stay null.
        /// </summary>
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
    
        public virtual ICollection<PEDIDOS> PEDIDOS { get; set; }
        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDO { get; set; }
    }
    
}
