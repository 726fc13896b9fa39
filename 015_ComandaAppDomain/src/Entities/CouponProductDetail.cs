/*
 * Joins one coupon to one product detail as a row of CUPOMPRODUTODETALHE. CouponId and
 * ProductDetailId are the foreign keys named by the ForeignKey attributes on the two navigations.
 * The null! initializers only quiet nullable warnings, and the navigations stay null until the
 * related rows are loaded or assigned.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CUPOMPRODUTODETALHE")]
    public class CouponProductDetail
    {
        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("CODIGOCUPOM")]
        public int CouponId { get; set; }

        [Column("CODIGOPRODUTODETALHE")]
        public int ProductDetailId { get; set; }

        [Column("DATAINSERT")]
        public DateTime InsertDate { get; set; }

        [Column("DATAUPDATE")]
        public DateTime? UpdateDate { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        // Navigation properties
        [ForeignKey("CouponId")]
        public virtual Coupon Coupon { get; set; } = null!;

        [ForeignKey("ProductDetailId")]
        public virtual ProductDetail ProductDetail { get; set; } = null!;
    }
}
