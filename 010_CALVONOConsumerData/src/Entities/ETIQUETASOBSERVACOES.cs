/*
 * Maps a pair of codes as a two-part key, so any given CODIGOETIQUETA and CODIGOOBSERVACAO pair
 * can occur in only one row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ETIQUETASOBSERVACOES")]
    public class ETIQUETASOBSERVACOES
    {
        /// <summary>
        /// EF6 needs Column Order on each part of a composite key declared by attributes; without
        /// it, building the model fails.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public int CODIGOETIQUETA { get; set; }

        [Key]
        [Column(Order = 1)]
        public int CODIGOOBSERVACAO { get; set; }
    }
}
