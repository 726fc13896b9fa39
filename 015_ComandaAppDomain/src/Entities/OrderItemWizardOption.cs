/*
 * Ties an order item to the wizard option chosen for it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ITEMPEDIDOWIZARDOPCAO")]
public class OrderItemWizardOption
{
    /// <summary>
    /// The order item id is the key, so an item can hold at most one wizard option.
    /// </summary>
    [Key]
    [Column("CODIGOITEMPEDIDO")]
    public int OrderItemId { get; set; }

    [Column("CODIGOWIZARDOPCAO")]
    public int WizardOptionId { get; set; }

    // Navigation properties
    [ForeignKey("OrderItemId")]
    public virtual OrderItem OrderItem { get; set; }

    [ForeignKey("WizardOptionId")]
    public virtual WizardOption WizardOption { get; set; }
}
