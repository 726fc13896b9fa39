using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Series of the NF-e and the last number issued in it.
    /// </summary>
    [Table("Firebird.NFESERIE")]
    public class NFESERIE
    {
        [Key]
        public short CODIGO { get; set; }
        public short SERIE { get; set; }
        public int NUMERO { get; set; }
    }
}
