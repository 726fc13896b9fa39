/*
 * Lookup entity with a short key and a name, referenced from PEDIDOS and NFE. It has no
 * constructor, so both collections are null until assigned or loaded.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.TIPODOCUMENTODESTINATARIO")]
    public class TIPODOCUMENTODESTINATARIO
    {
        [Key]
        public short CODIGO { get; set; }

        [StringLength(255)]
        public string NOME { get; set; }

        public virtual ICollection<PEDIDOS> PEDIDOS { get; set; }

        public virtual ICollection<NFE> NFE { get; set; }
    }
}
