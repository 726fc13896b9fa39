/*
 * One vertex of a delivery fee's area in TAXAENTREGAPOLIGONO, given as latitude and longitude
 * doubles.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("TAXAENTREGAPOLIGONO")]
    public class DeliveryFeePolygon
    {
        [Column("CODIGOTAXAENTREGA")]
        public int DeliveryFeeId { get; set; }

        /// <summary>
        /// An int position of this point in the sequence, unrelated to the Order entity despite the
        /// name.
        /// </summary>
        [Column("ORDEM")]
        public int Order { get; set; }

        [Column("LAT")]
        public double Latitude { get; set; }

        [Column("LON")]
        public double Longitude { get; set; }

        // Navigation properties
        [ForeignKey("DeliveryFeeId")]
        public virtual DeliveryFee DeliveryFee { get; set; } = null!;
    }
}
