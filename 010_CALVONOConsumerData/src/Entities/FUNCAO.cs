/*
 * Maps a row of the table named Firebird.FUNCAO, with required DESCRICAO and ESCOPO, insert,
 * update and delete timestamps, and the CONTATOFUNCAO rows related to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.FUNCAO")]
    public class FUNCAO
    {
        public FUNCAO()
        {
            // Starts as an empty set so links can be added right after construction without a null
            // check; a HashSet ignores the same instance added twice.
            this.CONTATOFUNCAO = new HashSet<CONTATOFUNCAO>();
        }

        [Key]
        public int CODIGO { get; set; }

        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }

        [Required]
        [StringLength(20)]
        public string ESCOPO { get; set; }

        public System.DateTime DATAINSERT { get; set; }

        /// <summary>
        /// Nullable, so null means no update or delete time has been recorded; only DATAINSERT is
        /// always present.
        /// </summary>
        public Nullable<System.DateTime> DATAUPDATE { get; set; }

        public Nullable<System.DateTime> DATADELETE { get; set; }

        public virtual ICollection<CONTATOFUNCAO> CONTATOFUNCAO { get; set; }
    }
}
