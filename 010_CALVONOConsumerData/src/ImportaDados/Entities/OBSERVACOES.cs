/*
 * EF entity for Firebird.OBSERVACOES. CODIGO_original is not mapped, and DESCRICAO must be
 * non-empty and at most 40 characters to pass SaveChanges validation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.OBSERVACOES")]
    public partial class OBSERVACOES
    {
        public OBSERVACOES()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        [StringLength(40)]
        [Required]
        public String DESCRICAO { get; set; }
    }
}
