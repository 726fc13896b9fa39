/*
 * Maps the Firebird.MODALIDADEBCICMS table to an entity keyed by a short CODIGO, with a
 * description of up to 255 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities {
    [Table( "Firebird.MODALIDADEBCICMS" )]
    public partial class MODALIDADEBCICMS {

        public MODALIDADEBCICMS() {
        }

        [Key]
        public short CODIGO { get; set; }

        [StringLength(255)]
        public string DESCRICAO { get; set; }

    }

}
