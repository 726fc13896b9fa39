/*
 * Maps a Firebird.COMBOITEM row that belongs to one PRODUTODETALHE. It carries an OBRIGATORIO
 * flag, timestamps, a GUID text code and its COMBOITEMOPCAO rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.COMBOITEM")]
    public class COMBOITEM
    {
        public COMBOITEM()
        {
            // The set starts empty, so options can be added to a new item without a null check.
            this.COMBOITEMOPCAO = new HashSet<COMBOITEMOPCAO>();
        }

        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPRODUTODETALHE { get; set; }
        [Required]
        [StringLength(255)]
        public string NOME { get; set; }
        /// <summary>
        /// This is a plain bool, so a new instance is false until it is set.
        /// </summary>
        public bool OBRIGATORIO { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        /// <summary>
        /// Thirty-six characters fits a GUID in its usual hyphenated text form: 32 hex digits plus
        /// 4 hyphens.
        /// </summary>
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        /// <summary>
        /// Moment the row was last sent to the online catalogue; null while still pending.
        /// </summary>
        public Nullable<System.DateTime> ULTIMOENVIOEM { get; set; }

        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
        public virtual ICollection<COMBOITEMOPCAO> COMBOITEMOPCAO { get; set; }
    }
}
