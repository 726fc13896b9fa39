/*
 * Defines a delivery fee in TAXAENTREGA as a value, an optional estimated time in minutes and an
 * optional temporary pause window. The area it covers is described by zip code ranges and by
 * polygon points, and contacts and addresses refer back to it. The constructor starts all four
 * collections empty.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("TAXAENTREGA")]
    public class DeliveryFee
    {
        public DeliveryFee()
        {
            Contacts = new HashSet<Contact>();
            Addresses = new HashSet<Address>();
            ZipCodeRanges = new HashSet<DeliveryFeeZipCode>();
            Polygons = new HashSet<DeliveryFeePolygon>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("DESCRICAO")]
        [StringLength(50)]
        public string Description { get; set; } = string.Empty;

        [Column("VALOR")]
        public decimal Value { get; set; }

        [Column("TEMPOESTIMADOMINUTOS")]
        public int? EstimatedTimeMinutes { get; set; }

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

        /// <summary>
        /// A single character held in a CLR char with no default, so a new instance holds '\0'
        /// until it is set.
        /// </summary>
        [Column("DESCONTINUADO")]
        [StringLength(1)]
        public char Discontinued { get; set; }

        /// <summary>
        /// Pause start and end are nullable separately, so either one can be absent.
        /// </summary>
        [Column("PAUSATEMPORARIAINICIO")]
        public DateTime? TemporaryPauseStart { get; set; }

        [Column("PAUSATEMPORARIAFIM")]
        public DateTime? TemporaryPauseEnd { get; set; }

        [Column("CODIGOGUID")]
        [StringLength(36)]
        public string CodeGuid { get; set; } = string.Empty;

        // Navigation properties
        public virtual ICollection<Contact> Contacts { get; set; }
        public virtual ICollection<Address> Addresses { get; set; }
        /// <summary>
        /// Each polygon row carries an Order field that places its point within the shape.
        /// </summary>
        public virtual ICollection<DeliveryFeeZipCode> ZipCodeRanges { get; set; }
        public virtual ICollection<DeliveryFeePolygon> Polygons { get; set; }
    }
}
