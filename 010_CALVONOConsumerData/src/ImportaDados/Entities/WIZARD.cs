/*
 * Entity for the WIZARD table, linking a CODIGOPRODUTODETALHE to a CODIGOWIZARDPERGUNTA with an
 * ORDEM position and a nullable DATADELETE.
 */
namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.WIZARD")]
    public class WIZARD
    {
        [Key]
        public int CODIGO { get; set; }

        /// <summary>
        /// Each _original property is NotMapped, so EF neither loads nor saves it.
        /// </summary>
        [NotMapped]
        public int CODIGO_original { get; set; }

        public int CODIGOPRODUTODETALHE { get; set; }

        [NotMapped]
        public int CODIGOPRODUTODETALHE_original { get; set; }

        public int CODIGOWIZARDPERGUNTA { get; set; }

        [NotMapped]
        public int CODIGOWIZARDPERGUNTA_original { get; set; }

        public short ORDEM { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
