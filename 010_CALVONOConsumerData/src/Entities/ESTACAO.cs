/*
 * Maps a Firebird.ESTACAO row with an Int16 code, a required name, timestamps, and NFSERIE and
 * NFXML collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ESTACAO")]
    public class ESTACAO
    {
        /// <summary>
        /// The constructor creates neither collection, so both are null on a new instance and must
        /// be assigned before rows are added.
        /// </summary>
        public ESTACAO()
        {
        }

        [Key]
        public Int16 CODIGO { get; set; }
        [Required]
        [StringLength(255)]
        public string NOME { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }

        public virtual ICollection<NFSERIE> NFSERIE { get; set; }
        public virtual ICollection<NFXML> NFXML { get; set; }
    }
}
