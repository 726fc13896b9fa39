/*
 * Maps a COMBOITEM row, tied to one product detail through ProductDetailId, with a short Required
 * flag, insert, update and delete timestamps, and the ComboItemOption rows that reference it,
 * using data-annotation table, column and foreign-key attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("COMBOITEM")]
public class ComboItem
{
    public ComboItem()
    {
        // Starts with an empty HashSet, so a newly built item has a non-null options collection
        // that ignores duplicate entries.
        ComboItemOptions = new HashSet<ComboItemOption>();
    }

    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("NOME")]
    [StringLength(255)]
    public string Name { get; set; } = string.Empty;

    [Column("CODIGOPRODUTODETALHE")]
    public int ProductDetailId { get; set; }

    [Column("CODIGOGUID")]
    [StringLength(36)]
    public string CodeGuid { get; set; } = string.Empty;

    [Column("OBRIGATORIO")]
    public short Required { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    // Navegação
    [ForeignKey(nameof(ProductDetailId))]
    public virtual ProductDetail ProductDetail { get; set; }

    public virtual ICollection<ComboItemOption> ComboItemOptions { get; set; }
}
