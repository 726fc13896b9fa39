/*
 * Entity for the WIZARDOPCOES table. Each row belongs to a CODIGOWIZARDPERGUNTA, may point at a
 * CODIGOPRODUTODETALHE, and carries minimum and maximum quantities, a multiple, an optional
 * promotional price and short text fields.
 */
namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.WIZARDOPCOES")]
    public class WIZARDOPCOES
    {
        [Key]
        public int CODIGO { get; set; }

        [NotMapped]
        public int CODIGO_original { get; set; }

        public int CODIGOWIZARDPERGUNTA { get; set; }

        [NotMapped]
        public int CODIGOWIZARDPERGUNTA_original { get; set; }

        /// <summary>
        /// Nullable here and in its NotMapped _original twin, so a row can exist with no product
        /// detail code.
        /// </summary>
        public int? CODIGOPRODUTODETALHE { get; set; }

        [NotMapped]
        public int? CODIGOPRODUTODETALHE_original { get; set; }

        [StringLength(40)]
        public string OBSERVACAO { get; set; }

        [StringLength(40)]
        public string OBSERVACAOCUPOM { get; set; }

        /// <summary>
        /// Like every decimal in the context, QTDMIN, QTDMAX, MULTIPLODE and PRECOPROMO map with
        /// precision 16 and scale 4.
        /// </summary>
        public decimal QTDMIN { get; set; }

        public decimal QTDMAX { get; set; }

        public decimal MULTIPLODE { get; set; }

        public decimal? PRECOPROMO { get; set; }

        [StringLength(255)]
        public string DESCRICAO { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
