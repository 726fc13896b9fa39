/*
 * EF entity for Firebird.COMBOITEM. The _original properties are [NotMapped], so they are held
 * only in memory and are never read from or written to the table.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.COMBOITEM")]
    public partial class COMBOITEM
    {
        public COMBOITEM()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        public Int32 CODIGOPRODUTODETALHE { get; set; }

        [NotMapped]
        public Int32 CODIGOPRODUTODETALHE_original { get; set; }

        /// <summary>
        /// SaveChanges validation rejects a NOME that is null, empty or longer than 255 characters.
        /// </summary>
        [StringLength(255)]
        [Required]
        public String NOME { get; set; }

        public Boolean OBRIGATORIO { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
