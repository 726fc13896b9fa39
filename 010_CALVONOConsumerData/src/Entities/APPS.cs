/*
 * Entity keyed by the NOMEAPPMENU string (up to 100 characters), with a required one-character
 * VISIVEL value, an optional note and insert, update and delete timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.APPS")]
    public class APPS
    {
        [Key]
        [StringLength(100)]
        public string NOMEAPPMENU { get; set; }
        [Required]
        [StringLength(1)]
        public string VISIVEL { get; set; }
        [StringLength(100)]
        public string OBSERVACAO { get; set; }
        /// <summary>
        /// DATAINSERT cannot be null; the update and delete timestamps can.
        /// </summary>
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
    }
}
