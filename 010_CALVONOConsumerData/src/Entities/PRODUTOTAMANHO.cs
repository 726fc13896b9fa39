/*
 * Entity for Firebird.PRODUTOTAMANHO: a row under one PRODUTOPERSONALIZADO, reached through
 * CODIGOPRODUTOPERSONALIZADO, with a required description and SIGLA of at most 30 characters each,
 * a part limit, timestamps, version counters, a GUID string and a last-send time. Its
 * PRODUTODETALHE rows start as an empty set.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PRODUTOTAMANHO")]
    public partial class PRODUTOTAMANHO
    {
        public PRODUTOTAMANHO()
        {
            this.PRODUTODETALHE = new HashSet<PRODUTODETALHE>();
        }
    
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPRODUTOPERSONALIZADO { get; set; }
        [Required]
        [StringLength(30)]
        public string DESCRICAO { get; set; }
        [Required]
        [StringLength(30)]
        public string SIGLA { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        /// <summary>
        /// A non-nullable short, so it is 0 until set and cannot go above 32767.
        /// </summary>
        public short QTDMAXIMAPARTES { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
        /// <summary>
        /// Sized for a Guid in its 36-character hyphenated text form.
        /// </summary>
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        /// <summary>
        /// Moment the row was last sent to the online catalogue; null while still pending.
        /// </summary>
        public Nullable<System.DateTime> ULTIMOENVIOEM { get; set; }
    
        public virtual ICollection<PRODUTODETALHE> PRODUTODETALHE { get; set; }
        public virtual PRODUTOPERSONALIZADO PRODUTOPERSONALIZADO { get; set; }
    }
    
}
