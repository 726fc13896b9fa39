/*
 * Maps a Firebird.CFOP row whose Int16 code is assigned by the caller, along with its CONFIGICMS
 * and PRODUTOS collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CFOP")]
    public class CFOP
    {
        public CFOP()
        {
            this.CONFIGICMS = new HashSet<CONFIGICMS>();
            this.PRODUTOS = new HashSet<PRODUTOS>();
        }

        /// <summary>
        /// None turns off Entity Framework's identity convention for numeric keys, so CODIGO must
        /// be set before insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int16 CODIGO { get; set; }
        [StringLength(255)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// Because the column is Computed, Entity Framework never writes it and rereads it after
        /// each save.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [StringLength(265)]
        public string CODIGODESCRICAO { get; set; }

        public virtual ICollection<CONFIGICMS> CONFIGICMS { get; set; }
        public virtual ICollection<PRODUTOS> PRODUTOS { get; set; }
    }
}
