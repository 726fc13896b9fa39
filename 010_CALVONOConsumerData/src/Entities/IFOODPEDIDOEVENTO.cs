/*
 * Entity Framework mapping for Firebird.IFOODPEDIDOEVENTO. Each row records one event for an
 * order: codes, a correlation id, a creation time and an optional collaborator contact.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.IFOODPEDIDOEVENTO")]
    public class IFOODPEDIDOEVENTO
    {
        [Key]
        [Column(Order = 0)]
        [StringLength(255)]
        public string CODIGOPEDIDOIFOOD { get; set; }
        public Nullable<int> CODIGOCONTATOCOLABORADOR { get; set; }
        [StringLength(255)]
        public string MAQUINAID { get; set; }
        [StringLength(255)]
        public string CODE { get; set; }
        [StringLength(255)]
        public string CORRELATIONID { get; set; }
        [StringLength(255)]
        public string ID { get; set; }
        public Nullable<System.DateTime> CREATEDAT { get; set; }
        /// <summary>
        /// DATAINSERT is the second half of the composite key. Two events for the same
        /// CODIGOPEDIDOIFOOD must therefore have different insert times, or their keys collide.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
    
        public virtual CONTATOS CONTATOS { get; set; }
        public virtual IFOODPEDIDO IFOODPEDIDO { get; set; }
    }
}
