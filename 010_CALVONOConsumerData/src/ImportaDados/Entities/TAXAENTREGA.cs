/*
 * Entity for the TAXAENTREGA table named in its Table attribute, with a required description and
 * flag, a decimal value, and optional minutes, version and GUID-text fields.
 */
namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.TAXAENTREGA")]
    public class TAXAENTREGA
    {
        [Key]
        public int CODIGO { get; set; }

        [NotMapped]
        public int CODIGO_original { get; set; }

        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }

        public decimal VALOR { get; set; }

        /// <summary>
        /// Required with a length of 1, so EF validation on save rejects null, an empty string or
        /// anything longer than one character.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string DESCONTINUADO { get; set; }

        public int? TEMPOESTIMADOMINUTOS { get; set; }

        public DateTime? DATADELETE { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        /// <summary>
        /// 36 characters is the length of a GUID in its hyphenated text form.
        /// </summary>
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
    }
}
