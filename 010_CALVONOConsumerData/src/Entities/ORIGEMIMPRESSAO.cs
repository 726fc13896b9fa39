/*
 * Maps a Firebird.ORIGEMIMPRESSAO row holding an Int16 code and a required name of up to 255
 * characters. It also holds the PEDIDOIMPRESSAO rows that point to it, in a collection the
 * constructor creates empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ORIGEMIMPRESSAO")]
    public class ORIGEMIMPRESSAO
    {
        public ORIGEMIMPRESSAO()
        {
            this.PEDIDOIMPRESSAO = new HashSet<PEDIDOIMPRESSAO>();
        }

        [Key]
        public Int16 CODIGO { get; set; }
        [Required]
        [StringLength(255)]
        public string NOME { get; set; }

        public virtual ICollection<PEDIDOIMPRESSAO> PEDIDOIMPRESSAO { get; set; }
    }
}
