/*
 * One settings row of a segment: PARAMETRO, OPERADOR and VALOR strings, tied by the short
 * CODIGOCRMSEGMENTO to its parent CRMSEGMENTO.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CRMSEGMENTOCONFIG")]
    public class CRMSEGMENTOCONFIG
    {
        [Key]
        public int CODIGO { get; set; }
        public short CODIGOCRMSEGMENTO { get; set; }
        [StringLength(255)]
        public string PARAMETRO { get; set; }
        [StringLength(50)]
        public string OPERADOR { get; set; }
        /// <summary>
        /// VALOR is text capped at 50 characters, so numbers are stored as text.
        /// </summary>
        [StringLength(50)]
        public string VALOR { get; set; }

        public virtual CRMSEGMENTO CRMSEGMENTO { get; set; }
    }
}
