/*
 * Entity for Firebird.PROMOCAOPRODUTODETALHE linking one PROMOCAO to one PRODUTODETALHE through
 * CODIGOPROMOCAO and CODIGOPRODUTODETALHE, with an optional decimal value, a TIPO string,
 * timestamps and version counters.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PROMOCAOPRODUTODETALHE")]
    public partial class PROMOCAOPRODUTODETALHE
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPROMOCAO { get; set; }
        public int CODIGOPRODUTODETALHE { get; set; }
        /// <summary>
        /// Nullable, so a row may carry no value at all; the TIPO string below is also optional and
        /// capped at 20 characters.
        /// </summary>
        public Nullable<decimal> VALORQTDPROMOCIONAL { get; set; }
        [StringLength(20)]
        public string TIPO { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
    
        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
        public virtual PROMOCAO PROMOCAO { get; set; }
    }
    
}
