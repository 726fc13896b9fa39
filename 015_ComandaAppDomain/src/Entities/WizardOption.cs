/*
 * Maps WIZARDOPCOES to one selectable option of a WizardQuestion. Each option has minimum, maximum
 * and multiple-of quantities, an optional promotional price, observation and description texts,
 * and an optional product detail. OrderItemWizardOptions holds the order-item link rows that refer
 * to this option.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("WIZARDOPCOES")]
    public class WizardOption
    {

        [Column("CODIGOGUID")]
        [StringLength(36)]
        public string CodeGuid { get; set; } = string.Empty;
        /// <summary>
        /// OrderItemWizardOptions starts empty, so a new option never holds a null collection.
        /// </summary>
        public WizardOption()
        {
            OrderItemWizardOptions = new HashSet<OrderItemWizardOption>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("CODIGOWIZARDPERGUNTA")]
        public int WizardQuestionId { get; set; }

        /// <summary>
        /// Nullable, so an option may point at no product detail, and ProductDetail is then null.
        /// </summary>
        [Column("CODIGOPRODUTODETALHE")]
        public int? ProductDetailId { get; set; }

        /// <summary>
        /// The three quantity values are non-nullable decimals, so every row holds them and they
        /// can be fractional. Only PromoPrice is optional.
        /// </summary>
        [Column("QTDMIN")]
        public decimal MinimumQuantity { get; set; }

        [Column("QTDMAX")]
        public decimal MaximumQuantity { get; set; }

        [Column("MULTIPLODE")]
        public decimal MultipleOf { get; set; }

        [Column("PRECOPROMO")]
        public decimal? PromoPrice { get; set; }

        [Column("DATAINSERT")]
        public DateTime InsertDate { get; set; }

        [Column("DATAUPDATE")]
        public DateTime? UpdateDate { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        /// <summary>
        /// Observation and ReceiptObservation each hold at most 40 characters, while Description
        /// allows 255.
        /// </summary>
        [Column("OBSERVACAO")]
        [StringLength(40)]
        public string? Observation { get; set; }

        [Column("OBSERVACAOCUPOM")]
        [StringLength(40)]
        public string? ReceiptObservation { get; set; }

        [Column("DESCRICAO")]
        [StringLength(255)]
        public string? Description { get; set; }

        [ForeignKey("WizardQuestionId")]
        public virtual WizardQuestion WizardQuestion { get; set; }

        [ForeignKey("ProductDetailId")]
        public virtual ProductDetail ProductDetail { get; set; }

        public virtual ICollection<OrderItemWizardOption> OrderItemWizardOptions { get; set; }
    }
}
