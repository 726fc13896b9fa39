/*
 * Maps one row of the table named in its Table attribute to an EF entity keyed by CODIGO. It
 * carries a non-null CODIGOPRODUTO and an optional CODIGOUSUARIO alongside the virtual navigation
 * properties PRODUTOS and USUARIOS.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ESTOQUE")]
    public class ESTOQUE
    {
        [Key]
        public int CODIGO { get; set; }

        public int CODIGOPRODUTO { get; set; }

        public DateTime DATACADASTRO { get; set; }

        public int QUANTIDADE { get; set; }

        /// <summary>
        /// Both required strings reject null, and also empty text under the default
        /// RequiredAttribute rules, when EF validates on SaveChanges.
        /// </summary>
        [Required]
        [StringLength(50)]
        public string CODIGOBARRAS { get; set; }

        [Required]
        [StringLength(30)]
        public string OBSERVACAO { get; set; }

        public int? CODIGOUSUARIO { get; set; }

        public virtual PRODUTOS PRODUTOS { get; set; }

        public virtual USUARIOS USUARIOS { get; set; }
    }
}
