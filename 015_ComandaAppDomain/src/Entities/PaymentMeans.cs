/*
 * Maps a MEIOPAGAMENTO row: a short key, a name that defaults to empty, and the fiscal payment
 * requests that reference it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("MEIOPAGAMENTO")]
public class PaymentMeans
{
    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }

    [Column("NOME")]
    [StringLength(100)]
    public string Name { get; set; } = string.Empty;

    public virtual ICollection<FiscalPaymentRequest> FiscalPaymentRequests { get; set; } = new HashSet<FiscalPaymentRequest>();
}
