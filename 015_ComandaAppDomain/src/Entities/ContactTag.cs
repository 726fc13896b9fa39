/*
 * Maps a join table that pairs one contact id with one tag id, linking Contact and Tag.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CONTATOTAG")]
    public class ContactTag
    {
        [Column("CODIGOCONTATO")]
        public int ContactId { get; set; }

        [Column("CODIGOTAG")]
        public int TagId { get; set; }

        /// <summary>
        /// As in ContactFunction, null! only quiets the compiler, and the navigation stays null
        /// until it is set or loaded.
        /// </summary>
        [ForeignKey("ContactId")]
        public virtual Contact Contact { get; set; } = null!;

        [ForeignKey("TagId")]
        public virtual Tag Tag { get; set; } = null!;
    }
}
