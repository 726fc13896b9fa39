/*
 * Entity for Firebird.PRODUTOPERSONALIZADO: an int key, a required description of at most 30
 * characters, insert, update and delete timestamps, two version counters, a GUID string and a
 * last-send time. Its PRODUTOTAMANHO rows are seeded as an empty set.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PRODUTOPERSONALIZADO")]
    public partial class PRODUTOPERSONALIZADO
    {
        public PRODUTOPERSONALIZADO()
        {
            this.PRODUTOTAMANHO = new HashSet<PRODUTOTAMANHO>();
        }
    
        [Key]
        public int CODIGO { get; set; }
        [Required]
        [StringLength(30)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// Not nullable, so it holds DateTime.MinValue unless set, whereas the update and delete
        /// times may stay null.
        /// </summary>
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
        /// <summary>
        /// Its 36 characters fit a Guid in the hyphenated text form that Guid.ToString() produces.
        /// </summary>
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        /// <summary>
        /// Moment the row was last sent to the online catalogue; null while still pending.
        /// </summary>
        public Nullable<System.DateTime> ULTIMOENVIOEM { get; set; }
    
        public virtual ICollection<PRODUTOTAMANHO> PRODUTOTAMANHO { get; set; }
    }
    
}
