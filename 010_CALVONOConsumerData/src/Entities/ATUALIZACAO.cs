/*
 * Entity made only of a composite key: ORIGEM (up to 50 characters) first and TOKEN (up to 200)
 * second, as Column Order sets.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ATUALIZACAO")]
    public class ATUALIZACAO
    {
        [Key]
        [Column(Order = 0)]
        [StringLength(50)]
        public string ORIGEM { get; set; }
        [Key]
        [Column(Order = 1)]
        [StringLength(200)]
        public string TOKEN { get; set; }
    }
}
