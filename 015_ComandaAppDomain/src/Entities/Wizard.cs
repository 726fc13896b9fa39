/*
 * Maps WIZARD rows that attach a WizardQuestion to a product detail. Each row carries an optional
 * Order position, a GUID code, and insert, update and delete dates.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("WIZARD")]
    public class Wizard
    {
        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("CODIGOPRODUTODETALHE")]
        public int ProductDetailId { get; set; }

        [Column("CODIGOWIZARDPERGUNTA")]
        public int WizardQuestionId { get; set; }

        [Column("DATAINSERT")]
        public DateTime InsertDate { get; set; }

        [Column("DATAUPDATE")]
        public DateTime? UpdateDate { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        [Column("ORDEM")]
        public short? Order { get; set; }

        /// <summary>
        /// Up to 36 characters, the length of a GUID in its hyphenated text form, with an empty
        /// string as the default.
        /// </summary>
        [Column("CODIGOGUID")]
        [StringLength(36)]
        public string CodeGuid { get; set; } = string.Empty;

        /// <summary>
        /// This foreign key points at ProductDetailWizard, whereas WizardOption's ProductDetailId
        /// points at ProductDetail.
        /// </summary>
        [ForeignKey("ProductDetailId")]
        public virtual ProductDetailWizard ProductDetailWizard { get; set; }

        [ForeignKey("WizardQuestionId")]
        public virtual WizardQuestion WizardQuestion { get; set; }
    }
}
