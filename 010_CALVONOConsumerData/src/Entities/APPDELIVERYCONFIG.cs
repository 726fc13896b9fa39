/*
 * Entity Framework mapping for the Firebird.APPDELIVERYCONFIG table. Each row is keyed by a
 * MAQUINAID string of up to 255 characters and holds two boolean flags, a required insert time,
 * and optional update and delete times.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.APPDELIVERYCONFIG")]
    public class APPDELIVERYCONFIG
    {
        [Key]
        [StringLength(255)]
        public string MAQUINAID { get; set; }
        public bool ONLINE { get; set; }
        public bool INICIARONLINE { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
    }
}
