/*
 * Maps a row of the table named Firebird.HISTORICOPUSH: a title of up to 100 characters, a message
 * of up to 255, and insert, update and delete timestamps.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.HISTORICOPUSH")]
    public class HISTORICOPUSH
    {
        /// <summary>
        /// An int key without DatabaseGenerated(None), so by Entity Framework convention the
        /// database generates it.
        /// </summary>
        [Key]
        public int CODIGO { get; set; }
        [StringLength(100)]
        public string TITULO { get; set; }

        [StringLength(255)]
        public string MENSAGEM { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public System.DateTime? DATAUPDATE { get; set; }
        public System.DateTime? DATADELETE { get; set; }
    }
}
