/*
 * Lookup entity for sale units, keyed by a short, with a SIGLA of up to 5 characters and a
 * description. Its PRODUTOS set starts empty in the constructor.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.UNIDADECOMERCIALIZACAO")]
    public class UNIDADECOMERCIALIZACAO
    {
        public UNIDADECOMERCIALIZACAO()
        {
            PRODUTOS = new HashSet<PRODUTOS>();
        }

        [Key]
        public short CODIGO { get; set; }

        [StringLength(5)]
        public string SIGLA { get; set; }

        [StringLength(255)]
        public string DESCRICAO { get; set; }

        public virtual ICollection<PRODUTOS> PRODUTOS { get; set; }
    }
}
