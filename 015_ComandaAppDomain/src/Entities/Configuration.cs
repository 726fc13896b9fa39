/*
 * Maps a key-value settings table in which each row is found by its Parameter text and stores its
 * value as a string of up to 800 characters. Type, group and description text sit alongside the
 * value, together with insert, update and delete dates, of which only the insert date is required.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CONFIGURACAO")]
    public class Configuration
    {
        [Column("DATAINSERT")]
        public DateTime InsertDate { get; set; }

        [Column("DATAUPDATE")]
        public DateTime? UpdateDate { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        /// <summary>
        /// Parameter text is the primary key, so each parameter name appears at most once.
        /// </summary>
        [Key]
        [Column("PARAMETRO")]
        [StringLength(50)]
        public string Parameter { get; set; } = string.Empty;

        [Column("VALOR")]
        [StringLength(800)]
        public string Value { get; set; } = string.Empty;

        [Column("TIPO")]
        [StringLength(20)]
        public string Type { get; set; } = string.Empty;

        [Column("GRUPO")]
        [StringLength(20)]
        public string Group { get; set; } = string.Empty;

        [Column("DESCRICAO")]
        [StringLength(255)]
        public string Description { get; set; } = string.Empty;
    }
}
