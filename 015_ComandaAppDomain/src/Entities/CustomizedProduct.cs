/*
 * Describes a customized product in PRODUTOPERSONALIZADO with a short description and the sizes it
 * offers. The sizes are held in a ProductSizes collection that the constructor starts empty.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("PRODUTOPERSONALIZADO")]
    public class CustomizedProduct
    {
        public CustomizedProduct()
        {
            ProductSizes = new HashSet<ProductSize>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("DESCRICAO")]
        [StringLength(30)]
        public string Description { get; set; } = string.Empty;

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
        /// Limited to 36 characters, the length of a GUID in its hyphenated text form. It defaults
        /// to an empty string, not to a generated GUID.
        /// </summary>
        [Column("CODIGOGUID")]
        [StringLength(36)]
        public string CodeGuid { get; set; } = string.Empty;

        // Navigation properties
        public virtual ICollection<ProductSize> ProductSizes { get; set; }
    }
}
