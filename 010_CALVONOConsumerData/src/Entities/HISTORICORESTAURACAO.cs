/*
 * Maps the HISTORICORESTAURACAO table in schema Firebird to an entity with an integer key, an
 * insert time, a short note and unbounded JSON text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.HISTORICORESTAURACAO")]
    public partial class HISTORICORESTAURACAO
    {
        public HISTORICORESTAURACAO()
        {
        }

        [Key]
        public int CODIGO { get; set; }
        public DateTime DATAINSERT { get; set; }
        [StringLength(255)]
        public string OBSERVACAO { get; set; }
        public string JSON { get; set; }
    }
}
