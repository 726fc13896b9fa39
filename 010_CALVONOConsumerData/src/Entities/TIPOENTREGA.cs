/*
 * Lookup entity for a described delivery type with insert, update and delete timestamps. Its
 * DELIVERY set starts empty in the constructor, so a new instance can take deliveries at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.TIPOENTREGA")]
    public class TIPOENTREGA
    {
        public TIPOENTREGA()
        {
            DELIVERY = new HashSet<DELIVERY>();
        }

        [Key]
        public int CODIGO { get; set; }

        [StringLength(255)]
        public string DESCRICAO { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public virtual ICollection<DELIVERY> DELIVERY { get; set; }
    }
}
