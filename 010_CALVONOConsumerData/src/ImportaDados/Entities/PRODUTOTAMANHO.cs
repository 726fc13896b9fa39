/*
 * EF entity for Firebird.PRODUTOTAMANHO. CODIGO and CODIGOPRODUTOPERSONALIZADO each have a
 * [NotMapped] _original copy kept only in memory.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.PRODUTOTAMANHO")]
    public partial class PRODUTOTAMANHO
    {
        public PRODUTOTAMANHO()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        public Int32 CODIGOPRODUTOPERSONALIZADO { get; set; }

        [NotMapped]
        public Int32 CODIGOPRODUTOPERSONALIZADO_original { get; set; }

        /// <summary>
        /// DESCRICAO and SIGLA are both Required and capped at 30 characters, so an empty SIGLA
        /// fails validation.
        /// </summary>
        [StringLength(30)]
        [Required]
        public String DESCRICAO { get; set; }

        [StringLength(30)]
        [Required]
        public String SIGLA { get; set; }

        /// <summary>
        /// A non-nullable Int16, so 0 is stored when it is not set.
        /// </summary>
        public Int16 QTDMAXIMAPARTES { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
