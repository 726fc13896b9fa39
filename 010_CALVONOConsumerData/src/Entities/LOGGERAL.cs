/*
 * Maps one row keyed by a long CODIGO. It pairs a required ORIGEM text with a required long
 * CODIGOORIGEM, plus an optional CODIGOUSUARIOLOGIN beside a USUARIOS navigation property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.LOGGERAL")]
    public class LOGGERAL
    {
        [Key]
        public long CODIGO { get; set; }

        public DateTime DATAHORAOPERACAO { get; set; }

        [Required]
        [StringLength(255)]
        public string ORIGEM { get; set; }

        /// <summary>
        /// Because this is a long, it is 0 on a new instance and passes Required even when never
        /// set.
        /// </summary>
        [Required]
        public long CODIGOORIGEM { get; set; }

        public int? CODIGOUSUARIOLOGIN { get; set; }

        [StringLength(300)]
        public string DESCRICAO { get; set; }

        public virtual USUARIOS USUARIOS { get; set; }
    }
}
