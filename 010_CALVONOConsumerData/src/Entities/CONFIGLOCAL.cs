/*
 * Maps a Firebird.CONFIGLOCAL row, one per MAQUINAID, holding printer, port, font and printing
 * settings plus an optional link to a COZINHAS row.
 */
namespace CALVONO.Consumer.Data.Entities {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.CONFIGLOCAL")]
    public partial class CONFIGLOCAL
    {
        /// <summary>
        /// Under Entity Framework's conventions the database does not generate a string key, so
        /// MAQUINAID must be set before insert, and it is at most 253 characters.
        /// </summary>
        [Key]
        [StringLength(253)]
        public string MAQUINAID { get; set; }

        [Required]
        [StringLength(50)]
        public string IMPRESSORA { get; set; }

        [StringLength(30)]
        public string PORTA { get; set; }

        [StringLength(30)]
        public string IP { get; set; }

        public int COLUNASIMPRESSAO { get; set; }

        [StringLength(5)]
        public string TAMANHOFONTE { get; set; }
     
        /// <summary>
        /// Required with a maximum length of 1 means exactly one non-whitespace character, because
        /// an empty or whitespace-only value fails Required. The other single-character Required
        /// fields follow the same rule.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string FECHARAOIMPRIMIR { get; set; }

        [Required]
        [StringLength(1)]
        public string AUTOIMPRIMIRCOZINHA { get; set; }

        public int QUEBRALINHAFINAL { get; set; }

        [StringLength(30)]
        public string FONTE { get; set; }

        public Nullable<int> CODIGOCOZINHA { get; set; }

        [StringLength(30)]
        public string PORTABINA { get; set; }

        [Required]
        [StringLength(1)]
        public string USARNOVOCUPOM { get; set; }

        [Required]
        [StringLength(1)]
        public string SOMENTETEXTO { get; set; }

        public virtual COZINHAS COZINHAS { get; set; }
    }
}
