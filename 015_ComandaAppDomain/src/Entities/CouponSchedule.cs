/*
 * Holds one time window of a coupon in table CUPOMAGENDA as a day-of-week number with start and
 * end times of day, tied to its coupon through CouponId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CUPOMAGENDA")]
    public class CouponSchedule
    {
        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("CODIGOCUPOM")]
        public int CouponId { get; set; }

        /// <summary>
        /// A plain int rather than the System.DayOfWeek enum, so no enum conversion happens when
        /// the row is read or written.
        /// </summary>
        [Column("DIASEMANA")]
        public int DayOfWeek { get; set; }

        [Column("HORAINICIO")]
        public TimeSpan StartTime { get; set; }

        [Column("HORAFIM")]
        public TimeSpan EndTime { get; set; }

        [Column("DATAINSERT")]
        public DateTime InsertDate { get; set; }

        [Column("DATAUPDATE")]
        public DateTime? UpdateDate { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        // Navigation properties
        [ForeignKey("CouponId")]
        public virtual Coupon Coupon { get; set; } = null!;
    }
}
