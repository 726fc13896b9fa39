/*
 * Entity linking a product detail to a wizard question, with an ORDEM, a GUID string and
 * timestamps. PRODUTODETALHEWIZARD and WIZARDPERGUNTAS are its navigations.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.WIZARD")]
    public class WIZARD
    {
        [Key]
        public int CODIGO { get; set; }

        public int CODIGOPRODUTODETALHE { get; set; }

        public int CODIGOWIZARDPERGUNTA { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public short ORDEM { get; set; }

        /// <summary>
        /// The 36-character cap fits a GUID in its standard hyphenated text form.
        /// </summary>
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        /// <summary>
        /// Moment the row was last sent to the online catalogue; null while still pending.
        /// </summary>
        public DateTime? ULTIMOENVIOEM { get; set; }

        public virtual PRODUTODETALHEWIZARD PRODUTODETALHEWIZARD { get; set; }

        public virtual WIZARDPERGUNTAS WIZARDPERGUNTAS { get; set; }
    }
}
