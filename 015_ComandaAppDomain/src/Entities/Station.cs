/*
 * Maps ESTACAO: a station with a short key, a name of up to 255 characters and timestamps,
 * referenced by Payment and InvoiceSeries rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ESTACAO")]
public class Station
{
    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }        
    
    [Column("NOME")]
    [StringLength(255)]
    public string Name { get; set; } = string.Empty;
    
    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }
    
    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }
    
    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }
    
    // Navigation properties
    public virtual ICollection<Payment> Payments { get; set; }
    public virtual ICollection<InvoiceSeries> InvoiceSeries { get; set; }
    
    /// <summary>
    /// Both collections start empty so a new station can take payments or series before it is
    /// saved.
    /// </summary>
    public Station()
    {
        Payments = new HashSet<Payment>();
        InvoiceSeries = new HashSet<InvoiceSeries>();
    }
}
