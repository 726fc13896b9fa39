/*
 * Links a ProductTag to an Observation in ETIQUETASOBSERVACOES through TagId and ObservationId.
 * These are its only columns, and neither is marked [Key].
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("ETIQUETASOBSERVACOES")]
    public class TagObservation
    {
        [Column("CODIGOETIQUETA")]
        public int TagId { get; set; }

        [Column("CODIGOOBSERVACAO")]
        public int ObservationId { get; set; }

        [ForeignKey("TagId")]
        public virtual ProductTag Tag { get; set; }

        [ForeignKey("ObservationId")]
        public virtual Observation Observation { get; set; }
    }
}
