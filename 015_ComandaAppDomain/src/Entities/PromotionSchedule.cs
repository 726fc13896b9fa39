/*
 * Maps PROMOCAOAGENDA: each row gives one Promotion a day number and a start and end time of day,
 * stored as TimeSpan values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PROMOCAOAGENDA")]
public class PromotionSchedule
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    [Column("CODIGOPROMOCAO")]
    public int PromotionId { get; set; }
    
    /// <summary>
    /// Stored as a plain int; nothing here limits its range or ties it to the numbering of
    /// System.DayOfWeek.
    /// </summary>
    [Column("DIASEMANA")]
    public int DayOfWeek { get; set; }
    
    [Column("HORAINICIO")]
    public TimeSpan StartTime { get; set; }
    
    /// <summary>
    /// No check here keeps EndTime after StartTime; both values are only carried to and from the
    /// database.
    /// </summary>
    [Column("HORAFIM")]
    public TimeSpan EndTime { get; set; }
    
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
    
    // Navigation properties
    [ForeignKey("PromotionId")]
    public virtual Promotion Promotion { get; set; } = null!;
    
    public PromotionSchedule()
    {
    }
}
