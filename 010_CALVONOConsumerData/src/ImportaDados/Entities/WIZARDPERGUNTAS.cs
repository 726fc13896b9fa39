/*
 * Entity for the WIZARDPERGUNTAS table, holding a DESCRICAO, short minimum and maximum answer
 * counts, and decimal minimum and maximum item quantities.
 */
namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.WIZARDPERGUNTAS")]
    public class WIZARDPERGUNTAS
    {
        [Key]
        public int CODIGO { get; set; }

        [NotMapped]
        public int CODIGO_original { get; set; }

        /// <summary>
        /// Required makes EF validation on save reject null or empty text, and StringLength rejects
        /// more than 80 characters.
        /// </summary>
        [Required]
        [StringLength(80)]
        public string DESCRICAO { get; set; }

        public short QTDRESPOSTASMIN { get; set; }

        public short QTDRESPOSTASMAX { get; set; }

        public decimal QTDITENSMIN { get; set; }

        public decimal QTDITENSMAX { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
