/*
 * Entity for the PROMOCAOPRODUTODETALHE table named in its Table attribute. It holds a
 * CODIGOPROMOCAO and a CODIGOPRODUTODETALHE, an optional decimal value, a TIPO of up to 20
 * characters and a nullable DATADELETE.
 */
namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PROMOCAOPRODUTODETALHE")]
    public class PROMOCAOPRODUTODETALHE
    {
        [Key]
        public int CODIGO { get; set; }

        /// <summary>
        /// NotMapped properties are ignored by EF, so their values are never read from or written
        /// to the table; they exist only on the instance.
        /// </summary>
        [NotMapped]
        public int CODIGO_original { get; set; }

        public int CODIGOPROMOCAO { get; set; }

        [NotMapped]
        public int CODIGOPROMOCAO_original { get; set; }

        public int CODIGOPRODUTODETALHE { get; set; }

        [NotMapped]
        public int CODIGOPRODUTODETALHE_original { get; set; }

        public decimal? VALORQTDPROMOCIONAL { get; set; }

        [StringLength(20)]
        public string TIPO { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
