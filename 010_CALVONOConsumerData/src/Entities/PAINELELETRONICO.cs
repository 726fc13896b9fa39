using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Colours and message of the electronic order panel; the table holds a single row.
    /// </summary>
    [Table("Firebird.PAINELELETRONICO")]
    public class PAINELELETRONICO
    {
        [Key]
        public int CODIGO { get; set; }
        [StringLength(30)]
        public string COR1 { get; set; }
        [StringLength(30)]
        public string COR2 { get; set; }
        [StringLength(1)]
        public string CORNUMERO { get; set; }
        [StringLength(255)]
        public string COMPLICACOES { get; set; }
    }
}
