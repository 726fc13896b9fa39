/*
 * Maps coupon rows of table CUPOM to an entity whose properties carry explicit column names, so
 * the C# names differ from the database ones. Each coupon relates to many orders, weekday
 * schedules and product details through collection navigations that the constructor sets to empty
 * hash sets. Yes/no values such as Active, FirstPurchaseOnly and Hidden are held as short, not
 * bool.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CUPOM")]
    public class Coupon
    {
        /// <summary>
        /// Starts every collection empty, so code can add to Orders, Schedules or ProductDetails on
        /// a new coupon without a null check.
        /// </summary>
        public Coupon()
        {
            Orders = new HashSet<Order>();
            Schedules = new HashSet<CouponSchedule>();
            ProductDetails = new HashSet<CouponProductDetail>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("ORIGEM")]
        [StringLength(10)]
        public string Origin { get; set; } = string.Empty;

        [Column("DESCONTOTIPO")]
        [StringLength(10)]
        public string DiscountType { get; set; } = string.Empty;

        [Column("VALIDADEINICIO")]
        public DateTime ValidityStart { get; set; }

        [Column("VALIDADEFIM")]
        public DateTime ValidityEnd { get; set; }

        [Column("ATIVO")]
        public short Active { get; set; }

        [Column("NOME")]
        [StringLength(20)]
        public string Name { get; set; } = string.Empty;

        [Column("SOMENTEPRIMEIRACOMPRA")]
        public short FirstPurchaseOnly { get; set; }

        /// <summary>
        /// A new coupon gets the literal application type shown unless the caller sets another, and
        /// the column allows at most 24 characters.
        /// </summary>
        [Column("APLICACAOTIPO")]
        [StringLength(24)]
        public string ApplicationType { get; set; } = "Valor dos Itens";

        [Column("VALORMINIMOPEDIDO")]
        public decimal? MinimumOrderValue { get; set; }

        [Column("QTDLIMITEGERAL")]
        public int? GeneralLimitQuantity { get; set; }

        [Column("QTDLIMITECLIENTE")]
        public int? ClientLimitQuantity { get; set; }

        [Column("DESCONTOVALOR")]
        public decimal DiscountValue { get; set; }

        [Column("DATAINSERT")]
        public DateTime InsertDate { get; set; }

        [Column("DATAUPDATE")]
        public DateTime? UpdateDate { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        [Column("OCULTO")]
        public short Hidden { get; set; }

        [Column("DESCRICAO")]
        [StringLength(60)]
        public string? Description { get; set; }

        // Navigation properties
        public virtual ICollection<Order> Orders { get; set; }
        public virtual ICollection<CouponSchedule> Schedules { get; set; }
        public virtual ICollection<CouponProductDetail> ProductDetails { get; set; }
    }
}
