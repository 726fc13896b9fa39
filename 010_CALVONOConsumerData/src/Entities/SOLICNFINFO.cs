/*
 * Maps a request row of the table named Firebird.SOLICNFINFO that refers to an NFINFO record
 * through CODNFINFO and may refer to an NFCE or NFE record. It keeps insertion and processing
 * times, a status code, a message, an attempt count and a one-character ATIVO flag; ACAO may be
 * empty but not null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.SOLICNFINFO")]
    public class SOLICNFINFO
    {
        [Key]
        public long CODIGO { get; set; }
        [Required]
        public DateTime INSERIDOEM { get; set; }
        public long CODNFINFO { get; set; }
        /// <summary>
        /// Empty for requests without a specific action (AcoesNF.Nenhuma, e.g. a first NF-e send).
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [StringLength(10)]
        public string ACAO { get; set; }
        /// <summary>
        /// PROCESSADOEM, CODIGOSTATUS and NROTENTATIVA are nullable, so a row can be saved before
        /// these are filled.
        /// </summary>
        public DateTime? PROCESSADOEM { get; set; }
        public short? CODIGOSTATUS { get; set; }
        [StringLength(1000)]
        public string MENSAGEM { get; set; }
        public short? NROTENTATIVA { get; set; }
        [StringLength(1)]
        public string ATIVO { get; set; }
        /// <summary>
        /// Both are nullable, so a request may refer to an NFCE, an NFE, both or neither.
        /// </summary>
        public long? CODNFCE { get; set; }
        public long? CODNFE { get; set; }

        [StringLength(255)]
        public string OBSERVACAO { get; set; }

        public virtual NFINFO NFINFO { get; set; }
        public virtual NFCE NFCE { get; set; }
        public virtual NFE NFE { get; set; }
    }
}
