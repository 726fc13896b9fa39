/*
 * Maps MESACOMANDABLOQUEADA, where each row is only a Number, and that Number is also the key, so
 * each value appears at most once.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("MESACOMANDABLOQUEADA")]
    public class TableBlocked
    {
        [Key]
        [Column("NUMERO")]
        public int Number { get; set; }
    }
}
