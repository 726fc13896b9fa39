/*
 * Maps PROMOCAO: a promotion with a name, a status string, channel flags and timestamps. It has
 * three child collections: its PromotionSchedule rows, the PromotionProductDetail rows naming the
 * variants it covers, and the OrderItemPromotion rows that reference it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PROMOCAO")]
public class Promotion
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }
    
    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }
    
    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }
    
    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }
    
    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }
    
    [Column("STATUS")]
    [StringLength(20)]
    public string Status { get; set; }
    
    [Column("NOME")]
    [StringLength(255)]
    public string Name { get; set; }
    
    /// <summary>
    /// Only Desktop defaults to 1. MobileCommand, DigitalMenu and OnlineMenu start at 0, unlike the
    /// matching columns of ProductDetail, which all start at 1.
    /// </summary>
    [Column("DESKTOP")]
    public short Desktop { get; set; } = 1;
    
    [Column("COMANDAMOBILE")]
    public short MobileCommand { get; set; }
    
    [Column("CARDAPIODIGITAL")]
    public short DigitalMenu { get; set; }
    
    [Column("MELDANIA")]
    public short OnlineMenu { get; set; }
    
    [Column("CODIGOGUID")]
    [StringLength(36)]
    public string CodeGuid { get; set; } = string.Empty;
    
    // Navigation properties
    public virtual ICollection<OrderItemPromotion> OrderItemPromotions { get; set; }
    public virtual ICollection<PromotionSchedule> PromotionSchedules { get; set; }
    public virtual ICollection<PromotionProductDetail> ProductDetails { get; set; }
    
    /// <summary>
    /// Each collection starts empty so schedules and details can be added to a new promotion before
    /// it is saved.
    /// </summary>
    public Promotion()
    {
        OrderItemPromotions = new HashSet<OrderItemPromotion>();
        PromotionSchedules = new HashSet<PromotionSchedule>();
        ProductDetails = new HashSet<PromotionProductDetail>();
    }
}
