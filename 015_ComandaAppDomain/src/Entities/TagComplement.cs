/*
 * Links a ProductTag to a Complement in ETIQUETASCOMPLEMENTOS. The two foreign-key columns TagId
 * and ComplementId are its only data, and no property carries [Key].
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("ETIQUETASCOMPLEMENTOS")]
    public class TagComplement
    {
        [Column("CODIGOETIQUETA")]
        public int TagId { get; set; }

        [Column("CODIGOCOMPLEMENTO")]
        public int ComplementId { get; set; }

        [ForeignKey("TagId")]
        public virtual ProductTag Tag { get; set; }

        [ForeignKey("ComplementId")]
        public virtual Complement Complement { get; set; }
    }
}
