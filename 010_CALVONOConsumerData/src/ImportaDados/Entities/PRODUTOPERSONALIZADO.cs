/*
 * EF entity for Firebird.PRODUTOPERSONALIZADO, with an in-memory CODIGO_original. DESCRICAO must
 * be non-null, non-empty and at most 30 characters to pass SaveChanges validation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.PRODUTOPERSONALIZADO")]
    public partial class PRODUTOPERSONALIZADO
    {
        public PRODUTOPERSONALIZADO()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        [StringLength(30)]
        [Required]
        public String DESCRICAO { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
