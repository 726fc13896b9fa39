/*
 * Entity for Firebird.PROMOCAO: a row with a name, a status, five bool flags, timestamps and
 * version counters, plus its PROMOCAOAGENDA, PROMOCAOPRODUTODETALHE and ITENSPEDIDO rows. The
 * constructor seeds all three collections as empty sets, so items can be attached to a new
 * promotion at once.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PROMOCAO")]
    public partial class PROMOCAO
    {
        public PROMOCAO()
        {
            this.PROMOCAOAGENDA = new HashSet<PROMOCAOAGENDA>();
            this.PROMOCAOPRODUTODETALHE = new HashSet<PROMOCAOPRODUTODETALHE>();
            this.ITENSPEDIDO = new HashSet<ITENSPEDIDO>();
        }
    
        [Key]
        public int CODIGO { get; set; }
        /// <summary>
        /// Unlike the key, this string is optional; its 36 characters fit the hyphenated text form
        /// of a Guid.
        /// </summary>
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        [StringLength(255)]
        public string NOME { get; set; }
        /// <summary>
        /// These five flags are non-nullable bools, so each one is false on a new instance until it
        /// is set.
        /// </summary>
        public bool DESKTOP { get; set; }
        public bool COMANDAMOBILE { get; set; }
        public bool CARDAPIODIGITAL { get; set; }
        public bool MELDANIA { get; set; }
        public bool TOTEM { get; set; }
        /// <summary>
        /// Optional text of at most 20 characters; no set of allowed values is fixed here.
        /// </summary>
        [StringLength(20)]
        public string STATUS { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
    
        public virtual ICollection<PROMOCAOAGENDA> PROMOCAOAGENDA { get; set; }
        public virtual ICollection<PROMOCAOPRODUTODETALHE> PROMOCAOPRODUTODETALHE { get; set; }
        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDO { get; set; }
    }
    
}
