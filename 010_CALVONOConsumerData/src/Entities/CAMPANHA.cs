/*
 * Maps a Firebird.CAMPANHA row with several required text fields, two decimal PONTUACAO values,
 * validity and date columns, and collections of CAMPANHACONTATO, CAMPANHAITENSCOMPRA and
 * CAMPANHAITENSTROCA rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CAMPANHA")]
    public class CAMPANHA
    {
        /// <summary>
        /// VERIFICACOMPLEMENTOS is set to "N", so a new campaign saved without touching it stores
        /// that value instead of null. The three collections start empty so related rows can be
        /// added at once.
        /// </summary>
        public CAMPANHA()
        {
            VERIFICACOMPLEMENTOS = "N";
            this.CAMPANHACONTATO = new HashSet<CAMPANHACONTATO>();
            this.CAMPANHAITENSCOMPRA = new HashSet<CAMPANHAITENSCOMPRA>();
            this.CAMPANHAITENSTROCA = new HashSet<CAMPANHAITENSTROCA>();
        }

        [Key]
        public int CODIGO { get; set; }
        /// <summary>
        /// Required strings must be present for validation to pass, and StringLength caps NOME at
        /// 80 characters, so an 81-character name fails.
        /// </summary>
        [Required]
        [StringLength(80)]
        public string NOME { get; set; }
        [Required]
        [StringLength(20)]
        public string TIPO { get; set; }
        public decimal PONTUACAOCOMPRA { get; set; }
        public decimal PONTUACAOTROCA { get; set; }
        [Required]
        [StringLength(40)]
        public string MOEDASINGULAR { get; set; }
        [Required]
        [StringLength(40)]
        public string MOEDAPLURAL { get; set; }
        [Required]
        [StringLength(20)]
        public string STATUS { get; set; }
        [StringLength(255)]
        public string OBSERVACAO { get; set; }
        /// <summary>
        /// VALIDADE is a plain int with no attribute, so zero or negative values are not rejected
        /// here.
        /// </summary>
        public int VALIDADE { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
        public Nullable<System.DateTime> DATALIMITE { get; set; }
        public Nullable<System.DateTime> DATAEXPIRAR { get; set; }
        [StringLength(1)]
        public string VERIFICACOMPLEMENTOS { get; set; }

        public virtual ICollection<CAMPANHACONTATO> CAMPANHACONTATO { get; set; }
        public virtual ICollection<CAMPANHAITENSCOMPRA> CAMPANHAITENSCOMPRA { get; set; }
        public virtual ICollection<CAMPANHAITENSTROCA> CAMPANHAITENSTROCA { get; set; }
    }
}
