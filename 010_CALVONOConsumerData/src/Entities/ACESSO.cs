/*
 * Entity row pairing an integer USUARIO code with an integer PERMISSAO code, keyed by CODIGO.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ACESSO")]
    public class ACESSO
    {
        [Key]
        public int CODIGO { get; set; }
        public int USUARIO { get; set; }
        public int PERMISSAO { get; set; }

        /// <summary>
        /// The 1 suffix is needed because the int property already takes the name PERMISSAO, and a
        /// class cannot declare two members with one name.
        /// </summary>
        public virtual PERMISSAO PERMISSAO1 { get; set; }
        public virtual USUARIOS USUARIOS { get; set; }
    }
}
