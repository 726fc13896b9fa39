/*
 * Maps one row keyed by CODIGO that records a required ARQUIVO, a non-null DATAHORA and optional
 * PASTA, STATUS, VERSAO and OBSERVACAO strings. It has no navigation properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.HISTORICOBACKUP")]
    public class HISTORICOBACKUP
    {
        [Key]
        public int CODIGO { get; set; }

        /// <summary>
        /// Required with a 100-character cap, so a null, empty or 101-character value fails EF
        /// validation on SaveChanges.
        /// </summary>
        [Required]
        [StringLength(100)]
        public string ARQUIVO { get; set; }

        public DateTime DATAHORA { get; set; }

        [StringLength(255)]
        public string PASTA { get; set; }

        [StringLength(20)]
        public string STATUS { get; set; }

        [StringLength(20)]
        public string VERSAO { get; set; }

        [StringLength(255)]
        public string OBSERVACAO { get; set; }
    }
}
