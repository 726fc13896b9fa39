/*
 * Maps WIZARDPERGUNTAS to a question with a description, a GUID code, bounds on the answer count
 * and item quantity, and insert, update and delete dates. It lists the Wizard rows that attach it
 * to product details and the WizardOption rows that belong to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("WIZARDPERGUNTAS")]
    public class WizardQuestion
    {
        [Column("DESCRICAO")]
        [StringLength(80)]
        public string Description { get; set; } = string.Empty;

        [Column("CODIGOGUID")]
        [StringLength(36)]
        public string CodeGuid { get; set; } = string.Empty;

        /// <summary>
        /// Both collections start empty, so a new question can take wizards and options without
        /// null checks.
        /// </summary>
        public WizardQuestion()
        {
            Wizards = new HashSet<Wizard>();
            WizardOptions = new HashSet<WizardOption>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        /// <summary>
        /// The answer-count bounds are shorts, while the item-quantity bounds below are decimals,
        /// so only the item limits can be fractional.
        /// </summary>
        [Column("QTDRESPOSTASMIN")]
        public short MinimumAnswersQuantity { get; set; }

        [Column("QTDRESPOSTASMAX")]
        public short MaximumAnswersQuantity { get; set; }

        [Column("QTDITENSMIN")]
        public decimal MinimumItemsQuantity { get; set; }

        [Column("QTDITENSMAX")]
        public decimal MaximumItemsQuantity { get; set; }

        [Column("DATAINSERT")]
        public DateTime InsertDate { get; set; }

        [Column("DATAUPDATE")]
        public DateTime? UpdateDate { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        public virtual ICollection<Wizard> Wizards { get; set; }

        public virtual ICollection<WizardOption> WizardOptions { get; set; }
    }
}
