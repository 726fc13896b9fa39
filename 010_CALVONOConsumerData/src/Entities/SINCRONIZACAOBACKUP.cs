/*
 * Maps a Firebird.SINCRONIZACAOBACKUP row that holds, for a SERVICO and TIPOARQUIVO, the last
 * attempt and success times, the error count since the last success, the last result and file, and
 * two version timestamps.
 */
namespace CALVONO.Consumer.Data.Entities {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.SINCRONIZACAOBACKUP")]
    public partial class SINCRONIZACAOBACKUP
    {
        /// <summary>
        /// Identity means the database assigns CODIGO on insert, so a value set beforehand is not
        /// used.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CODIGO { get; set; }

        [StringLength(100)]
        public string SERVICO { get; set; }

        [StringLength(100)]
        public string TIPOARQUIVO { get; set; }

        public Nullable<DateTime> ULTIMATENTATIVAEM { get; set; }

        public Nullable<DateTime> ULTIMOSUCESSOEM { get; set; }

        public Nullable<int> NUMEROERROSPOSULTIMOSUCESSO { get; set; }

        [StringLength(50)]
        public string RESULTADOULTIMATENTATIVA { get; set; }

        [StringLength(255)]
        public string ULTIMOARQUIVOSINCRONIZADO { get; set; }

        public Nullable<DateTime> VERSAOREG { get; set; }

        public Nullable<DateTime> VERSAOSINC { get; set; }
    }
}
