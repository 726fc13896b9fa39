/*
 * Records one movement of a contact's campaign balance in CAMPANHAEXTRATO. It holds the balance
 * before and after, an optional debit or credit, and optional links to the order and order item
 * behind the movement.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CAMPANHAEXTRATO")]
public class CampaignStatement
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOCAMPANHACONTATO")]
    public int CampaignContactId { get; set; }

    [Column("CODIGOITEMPEDIDO")]
    public int? OrderItemId { get; set; }

    /// <summary>
    /// The entity stores all four amounts as given. It does not check that FinalBalance equals
    /// PreviousBalance minus DebitValue plus CreditValue, so whoever builds the row sets each one.
    /// </summary>
    [Column("SALDOANTERIOR")]
    public decimal PreviousBalance { get; set; }

    [Column("VALORDEBITO")]
    public decimal? DebitValue { get; set; }

    [Column("VALORCREDITO")]
    public decimal? CreditValue { get; set; }

    [Column("SALDOAFINAL")]
    public decimal FinalBalance { get; set; }

    [Column("OBSERVACAO")]
    [StringLength(255)]
    public string? Observation { get; set; }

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

    [Column("DATAVALIDADE")]
    public DateTime? ValidityDate { get; set; }

    /// <summary>
    /// OrderId and OrderItemId are separate nullable keys, so a row may point to an order, to one
    /// of its items, to both, or to neither.
    /// </summary>
    [Column("CODIGOPEDIDO")]
    public int? OrderId { get; set; }

    // Propriedades de Navegação
    [ForeignKey("CampaignContactId")]
    public virtual CampaignContact? CampaignContact { get; set; }

    [ForeignKey("OrderItemId")]
    public virtual OrderItem? OrderItem { get; set; }

    [ForeignKey("OrderId")]
    public virtual Order? Order { get; set; }
}
