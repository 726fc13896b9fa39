/*
 * Maps a Firebird.HISTORICOSMS row holding a required status, an optional message and file name, a
 * TELEFONES string, and insert, update and delete times.
 */
namespace CALVONO.Consumer.Data.Entities {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.HISTORICOSMS")]
    public partial class HISTORICOSMS
    {
        [Key]
        public int CODIGO { get; set; }

        /// <summary>
        /// Required, so a null, empty or whitespace-only STATUS fails validation.
        /// </summary>
        [Required]
        [StringLength(30)]
        public string STATUS { get; set; }

        [StringLength(255)]
        public string MENSAGEM { get; set; }

        [StringLength(255)]
        public string FILENAME { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        /// <summary>
        /// One string of up to 30000 characters.
        /// </summary>
        [StringLength(30000)]
        public string TELEFONES { get; set; }
    }
}
