/*
 * EF entity for Firebird.ETIQUETAS, with CODIGO_original kept only in memory.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.ETIQUETAS")]
    public partial class ETIQUETAS
    {
        public ETIQUETAS()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        [StringLength(50)]
        [Required]
        public String DESCRICAO { get; set; }

        /// <summary>
        /// TIPO is a required one-character string. A null, empty or longer value fails validation
        /// on SaveChanges.
        /// </summary>
        [StringLength(1)]
        [Required]
        public String TIPO { get; set; }

        /// <summary>
        /// As an Int16, ORDEM ranges from -32768 to 32767 and is 0 when not set.
        /// </summary>
        public Int16 ORDEM { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
