/*
 * Maps one row of the table named in its Table attribute to an EF entity keyed by CODIGO. It has
 * short flags ATIVO and ONLINE, nullable shorts VERSAOREG, VERSAOSINC and SISTEMA, and an optional
 * CREDENCIADORACARTAO reference. Five virtual collections relate it to other entities, and the
 * constructor starts each one as an empty HashSet, so a new instance accepts added children at
 * once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.FORMASPAGAMENTO")]
    public class FORMASPAGAMENTO
    {
        public FORMASPAGAMENTO()
        {
            CAIXAOPERACAO = new HashSet<CAIXAOPERACAO>();
            FORMAPAGAMENTOPRAZO = new HashSet<FORMAPAGAMENTOPRAZO>();
            PAGAMENTOS = new HashSet<PAGAMENTOS>();
            PAGAMENTOSPREVISTOS = new HashSet<PAGAMENTOSPREVISTOS>();
            SOLICITACAOPAGAMENTO = new HashSet<SOLICITACAOPAGAMENTO>();
        }

        [Key]
        public int CODIGO { get; set; }

        [Required]
        [StringLength(255)]
        public string DESCRICAO { get; set; }

        /// <summary>
        /// ATIVO and ONLINE are non-null shorts rather than bools, so any value from -32768 to
        /// 32767 fits; a new instance starts both at 0.
        /// </summary>
        public short ATIVO { get; set; }

        public int CODIGOFISCAL { get; set; }

        public DateTime? DATADELETE { get; set; }

        public short ONLINE { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        /// <summary>
        /// Here SISTEMA is a nullable short, while CREDENCIADORACARTAO declares SISTEMA as a
        /// one-character string. The two can't be compared without conversion.
        /// </summary>
        public short? SISTEMA { get; set; }

        /// <summary>
        /// Its short type matches the key CREDENCIADORACARTAO.CODIGO, and it can also hold null.
        /// </summary>
        public short? CODIGOCREDENCIADORACARTAO { get; set; }

        public virtual CREDENCIADORACARTAO CREDENCIADORACARTAO { get; set; }

        public virtual ICollection<CAIXAOPERACAO> CAIXAOPERACAO { get; set; }

        public virtual ICollection<FORMAPAGAMENTOPRAZO> FORMAPAGAMENTOPRAZO { get; set; }

        public virtual ICollection<PAGAMENTOS> PAGAMENTOS { get; set; }

        public virtual ICollection<PAGAMENTOSPREVISTOS> PAGAMENTOSPREVISTOS { get; set; }

        public virtual ICollection<SOLICITACAOPAGAMENTO> SOLICITACAOPAGAMENTO { get; set; }
    }
}
