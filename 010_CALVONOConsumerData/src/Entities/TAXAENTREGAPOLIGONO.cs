/*
 * Stores one vertex of the polygon that bounds the area of a delivery fee.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Vertex of the area a delivery fee covers, in ORDEM order.
    /// </summary>
    [Table("Firebird.TAXAENTREGAPOLIGONO")]
    public class TAXAENTREGAPOLIGONO
    {
        /// <summary>
        /// Composite key of fee and ORDEM: two vertices of one fee cannot share a position, and
        /// neither value is generated by the database.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOTAXAENTREGA { get; set; }
        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ORDEM { get; set; }
        /// <summary>
        /// Latitude and longitude as doubles.
        /// </summary>
        public double LAT { get; set; }
        public double LON { get; set; }

        public virtual TAXAENTREGA TAXAENTREGA { get; set; }
    }
}
