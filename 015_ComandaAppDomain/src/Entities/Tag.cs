/*
 * Maps the TAG table to a tag with a description, a color, and insert, update and delete dates. It
 * links to contacts through ContactTag rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("TAG")]
    public class Tag
    {
        /// <summary>
        /// ContactTags starts empty, so a new tag can collect contact links at once.
        /// </summary>
        public Tag()
        {
            ContactTags = new HashSet<ContactTag>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        /// <summary>
        /// Description and Color default to empty strings rather than null on a new instance, and
        /// their lengths are capped at 50 and 20.
        /// </summary>
        [Column("DESCRICAO")]
        [StringLength(50)]
        public string Description { get; set; } = string.Empty;

        [Column("COR")]
        [StringLength(20)]
        public string Color { get; set; } = string.Empty;

        [Column("DATAINSERT")]
        public DateTime InsertDate { get; set; }

        [Column("DATAUPDATE")]
        public DateTime? UpdateDate { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        public virtual ICollection<ContactTag> ContactTags { get; set; }
    }
}
