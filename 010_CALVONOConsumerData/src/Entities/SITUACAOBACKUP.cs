/*
 * Maps a Firebird.SITUACAOBACKUP row with the same attempt, success and error-count fields as
 * SINCRONIZACAOBACKUP, plus ULTIMAMENSAGEMRESPOSTA and ULTIMOEMAILENVIADOEM, keyed by a code the
 * caller chooses.
 */
namespace CALVONO.Consumer.Data.Entities {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.SITUACAOBACKUP")]
    public partial class SITUACAOBACKUP
    {
        /// <summary>
        /// With DatabaseGenerated None the database does not assign CODIGO, so the caller picks it,
        /// and a repeated value collides on the key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGO { get; set; }

        public Nullable<DateTime> ULTIMATENTATIVAEM { get; set; }

        public Nullable<DateTime> ULTIMOSUCESSOEM { get; set; }

        public Nullable<int> NUMEROERROSPOSULTIMOSUCESSO { get; set; }

        [StringLength(50)]
        public string RESULTADOULTIMATENTATIVA { get; set; }

        [StringLength(255)]
        public string ULTIMOARQUIVOSUCESSO { get; set; }

        [StringLength(255)]
        public string ULTIMAMENSAGEMRESPOSTA { get; set; }

        public Nullable<DateTime> ULTIMOEMAILENVIADOEM { get; set; }

        public Nullable<DateTime> VERSAOREG { get; set; }

        public Nullable<DateTime> VERSAOSINC { get; set; }
    }
}
