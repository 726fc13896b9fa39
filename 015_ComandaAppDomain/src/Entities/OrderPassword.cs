/*
 * Holds a numbering setting keyed by its initial number, with the current number, a modules string
 * and three one-character flags that start as 'N'.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PEDIDOSENHA")]
public class OrderPassword
{
    [Key]
    [Column("NUMEROINICIAL")]
    public int InitialNumber { get; set; }

    [Column("NUMEROATUAL")]
    public int? CurrentNumber { get; set; }

    [Column("MODULOS")]
    public string Modules { get; set; } = string.Empty;

    [Column("UTILIZAR")]
    public char Use { get; set; } = 'N';

    [Column("CUPOM")]
    public char Coupon { get; set; } = 'N';

    [Column("CUPOMNF")]
    public char CouponNF { get; set; } = 'N';
}
