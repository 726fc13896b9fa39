/*
 * Maps a COMBOITEMOPCAO row that links a combo item to a product detail, with quantity and price
 * in combo stored as decimal(16,4) and insert, update and delete timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("COMBOITEMOPCAO")]
public class ComboItemOption
{
    /// <summary>
    /// Together with ProductDetailId this forms a composite key, ordered ComboItemId then
    /// ProductDetailId, so a pair can appear only once.
    /// </summary>
    [Key]
    [Column("CODIGOCOMBOITEM", Order = 0)]
    public int ComboItemId { get; set; }

    [Key]
    [Column("CODIGOPRODUTODETALHE", Order = 1)]
    public int ProductDetailId { get; set; }

    [Column("QUANTIDADE", TypeName = "decimal(16,4)")]
    public decimal Quantity { get; set; }

    [Column("PRECONOCOMBO", TypeName = "decimal(16,4)")]
    public decimal PriceInCombo { get; set; }

    [Column("CODIGOGUID")]
    [StringLength(36)]
    public string CodeGuid { get; set; } = string.Empty;

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [ForeignKey(nameof(ComboItemId))]
    public virtual ComboItem ComboItem { get; set; }

    [ForeignKey(nameof(ProductDetailId))]
    public virtual ProductDetail ProductDetail { get; set; }
}
