/*
 * Records a product detail and a collaborator against an order item, with insert, update and
 * delete times. All three foreign keys are non-nullable ints, so every row has to point at
 * existing rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ITEMPEDIDOFICHA")]
public class OrderItemSheet
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOITEMPEDIDO")]
    public int OrderItemCode { get; set; }

    [Column("CODIGOPRODUTODETALHE")]
    public int ProductDetailCode { get; set; }

    [Column("CODIGOCOLABORADOR")]
    public int CollaboratorCode { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    /// <summary>
    /// UpdateDate and DeleteDate stay null until they are set. Nothing in this class filters rows
    /// by DeleteDate.
    /// </summary>
    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    // Navigation properties
    [ForeignKey("OrderItemCode")]
    public virtual OrderItem OrderItem { get; set; }

    [ForeignKey("ProductDetailCode")]
    public virtual ProductDetail ProductDetail { get; set; }

    [ForeignKey("CollaboratorCode")]
    public virtual Contact Collaborator { get; set; }
}
