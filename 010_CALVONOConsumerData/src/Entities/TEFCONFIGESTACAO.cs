/*
 * Maps one row of the Firebird TEFCONFIGESTACAO table to a per-station setting: a group, parameter
 * and value text keyed to a station code, with an insert time and optional update and delete
 * times.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// TEF Configuration per station (TEFCONFIGESTACAO)
    /// </summary>
    [Table("Firebird.TEFCONFIGESTACAO")]
    public class TEFCONFIGESTACAO
    {
        [Key]
        public int CODIGO { get; set; }

        [Required]
        public short CODIGOESTACAO { get; set; }

        [Required]
        [StringLength(20)]
        public string GRUPO { get; set; }

        /// <summary>
        /// Unlike GRUPO, PARAMETRO and VALOR carry no Required attribute, so they may be null.
        /// </summary>
        [StringLength(50)]
        public string PARAMETRO { get; set; }

        [StringLength(400)]
        public string VALOR { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public TEFCONFIGESTACAO() { }
    }
}
