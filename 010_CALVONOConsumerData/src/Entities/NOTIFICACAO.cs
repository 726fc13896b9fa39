/*
 * Entity holding a required TAG, a short TIPO, an optional EXPIRAEM, ENDERECOWEB, TITULO, an
 * unbounded MENSAGEM and CODIGOORIGEM, plus the NOTIFICACAOLEITURA rows recorded against it, which
 * start as an empty set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.NOTIFICACAO")]
    public class NOTIFICACAO
    {

        public NOTIFICACAO()
        {
            this.NOTIFICACAOLEITURA = new HashSet<NOTIFICACAOLEITURA>();
        }

        /// <summary>
        /// Identity: the database generates the value on insert, and it is read back into the
        /// object after saving.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int CODIGO { get; set; }
        public System.DateTime INSERIDAEM { get; set; }
        [Required]
        [StringLength(255)]
        public string TAG { get; set; }
        public short TIPO { get; set; }
        public Nullable<System.DateTime> EXPIRAEM { get; set; }
        [StringLength(255)]
        public string ENDERECOWEB { get; set; }
        [StringLength(255)]
        public string TITULO { get; set; }
        public string MENSAGEM { get; set; }
        [StringLength(36)]
        public string CODIGOORIGEM { get; set; }

        public virtual ICollection<NOTIFICACAOLEITURA> NOTIFICACAOLEITURA { get; set; }

    }
}
