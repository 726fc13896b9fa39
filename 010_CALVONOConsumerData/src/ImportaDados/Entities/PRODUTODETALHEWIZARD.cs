/*
 * EF entity for Firebird.PRODUTODETALHEWIZARD, keyed by CODIGOPRODUTODETALHE.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.PRODUTODETALHEWIZARD")]
    public partial class PRODUTODETALHEWIZARD
    {
        public PRODUTODETALHEWIZARD()
        {
        }

        /// <summary>
        /// DatabaseGeneratedOption.None makes EF send this key exactly as set, so callers must fill
        /// it before inserting. If it is left unset, each new row would claim key 0.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int32 CODIGOPRODUTODETALHE { get; set; }

        [NotMapped]
        public Int32 CODIGOPRODUTODETALHE_original { get; set; }

        [StringLength(60)]
        [Required]
        public String TITULO { get; set; }

        public Int16 STATUS { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
