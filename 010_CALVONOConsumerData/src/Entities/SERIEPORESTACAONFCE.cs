/*
 * Maps each station to the NFC-e series it issues on.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// NFC-e series used by each station.
    /// </summary>
    [Table("Firebird.SERIEPORESTACAONFCE")]
    public class SERIEPORESTACAONFCE
    {
        /// <summary>
        /// The station code is the whole key and comes from the application, so each station has at
        /// most one series.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short CODIGOESTACAO { get; set; }
        public short SERIE { get; set; }
    }
}
