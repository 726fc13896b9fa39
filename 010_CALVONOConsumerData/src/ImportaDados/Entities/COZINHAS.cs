/*
 * EF entity for Firebird.COZINHAS. Apart from the in-memory CODIGO_original, every property other
 * than the key is an unconstrained string, so EF validation checks nothing on these values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.COZINHAS")]
    public partial class COZINHAS
    {
        public COZINHAS()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        public String DESCRICAO { get; set; }

        public String IMPRESSORA { get; set; }

        public String PORTA { get; set; }

        public String IP { get; set; }
    }
}
