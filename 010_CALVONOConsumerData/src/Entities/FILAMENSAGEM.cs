/*
 * Maps a message row to the table named Firebird.FILAMENSAGEM: a string key, insertion time, an
 * integer NUMERORETIRADA, a required name, an optional tag and note, the message text and an
 * optional expiry.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.FILAMENSAGEM")]
    public class FILAMENSAGEM
    {
        public FILAMENSAGEM()
        {

        }

        /// <summary>
        /// The string key is at most 36 characters and is not generated, so the caller must assign
        /// it before insert.
        /// </summary>
        [Key]
        [StringLength(36)]
        public string ID { get; set; }
        public DateTime INSERIDAEM { get; set; }
        public int NUMERORETIRADA { get; set; }
        [Required]
        [StringLength(255)]
        public string NOME { get; set; }
        [StringLength(255)]
        public string TAG { get; set; }
        /// <summary>
        /// No length attribute, so validation sets no length limit on the message text.
        /// </summary>
        public string MENSAGEM { get; set; }
        /// <summary>
        /// Null when no expiry time is stored.
        /// </summary>
        public DateTime? EXPIRAEM { get; set; }

        [StringLength(255)]
        public string OBSERVACAO { get; set; }
    }
}
