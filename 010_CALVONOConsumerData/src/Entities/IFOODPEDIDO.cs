/*
 * Entity Framework mapping for Firebird.IFOODPEDIDO. Each row is keyed by a string order code and
 * holds an optional integer order code, status texts, a raw JSON text column and timestamps.
 * Virtual navigation properties link it to its item and event collections and to a PEDIDOS record.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.IFOODPEDIDO")]
    public class IFOODPEDIDO
    {
        /// <summary>
        /// Both collections start as empty HashSets, so a new order can take items or events
        /// without null checks.
        /// </summary>
        public IFOODPEDIDO()
        {
            this.IFOODPEDIDOITENS = new HashSet<IFOODPEDIDOITENS>();
            this.IFOODPEDIDOEVENTO = new HashSet<IFOODPEDIDOEVENTO>();
        }
    
        [Key]
        [StringLength(255)]
        public string CODIGOPEDIDOIFOOD { get; set; }
        public Nullable<int> CODIGOPEDIDOCONSUMER { get; set; }
        [StringLength(255)]
        public string STATUS { get; set; }
        /// <summary>
        /// Unlike the other text columns, JSON and CANCELAMENTOSTATUS declare no length limit.
        /// </summary>
        public string JSON { get; set; }
        [StringLength(50)]
        public string STATUSITENS { get; set; }
        [StringLength(255)]
        public string OBSERVACOES { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public string CANCELAMENTOSTATUS { get; set; }
    
        public virtual ICollection<IFOODPEDIDOITENS> IFOODPEDIDOITENS { get; set; }
        public virtual ICollection<IFOODPEDIDOEVENTO> IFOODPEDIDOEVENTO { get; set; }
        public virtual PEDIDOS PEDIDOS { get; set; }
    }
}
