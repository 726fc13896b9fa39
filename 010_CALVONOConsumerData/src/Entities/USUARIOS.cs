/*
 * Entity for a login account tied to one contact. It holds required TIPO, LOGIN, SENHA and ATIVO
 * fields, sync version numbers and a MEMORIZARSENHA flag. Its many collections hold the rows that
 * refer back to the user, such as cash registers, stock, logs, delivery groups, created orders and
 * scheduled payments.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.USUARIOS")]
    public class USUARIOS
    {
        /// <summary>
        /// The constructor fills every collection except LOGGERAL, which is null on a new instance
        /// until it is assigned or loaded.
        /// </summary>
        public USUARIOS()
        {
            ACESSO = new HashSet<ACESSO>();
            CAIXA = new HashSet<CAIXA>();
            CONNECTLOG = new HashSet<CONNECTLOG>();
            CONTACORRENTE = new HashSet<CONTACORRENTE>();
            ESTOQUE = new HashSet<ESTOQUE>();
            ESTOQUEMOVIMENTACAO = new HashSet<ESTOQUEMOVIMENTACAO>();
            LOG = new HashSet<LOG>();
            // LOG1 is a second, separate collection of LOG rows and gets its own empty set.
            LOG1 = new HashSet<LOG>();
            LOGALTERACAO = new HashSet<LOGALTERACAO>();
            GRUPOENTREGA = new HashSet<GRUPOENTREGA>();
            PEDIDOSCRIADOS = new HashSet<PEDIDOS>();
            PAGAMENTOSPREVISTOS = new HashSet<PAGAMENTOSPREVISTOS>();
        }

        [Key]
        public int CODIGO { get; set; }

        public int CODIGOCONTATO { get; set; }

        [Required]
        [StringLength(20)]
        public string TIPO { get; set; }

        [Required]
        [StringLength(20)]
        public string LOGIN { get; set; }

        [Required]
        [StringLength(100)]
        public string SENHA { get; set; }

        /// <summary>
        /// ATIVO is a required one-character text flag, unlike MEMORIZARSENHA, which is a bool.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string ATIVO { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        public bool MEMORIZARSENHA { get; set; }

        public virtual ICollection<ACESSO> ACESSO { get; set; }

        public virtual ICollection<CAIXA> CAIXA { get; set; }

        public virtual ICollection<CONNECTLOG> CONNECTLOG { get; set; }

        public virtual ICollection<CONTACORRENTE> CONTACORRENTE { get; set; }

        public virtual CONTATOS CONTATOS { get; set; }

        public virtual ICollection<ESTOQUE> ESTOQUE { get; set; }

        public virtual ICollection<ESTOQUEMOVIMENTACAO> ESTOQUEMOVIMENTACAO { get; set; }

        public virtual ICollection<LOG> LOG { get; set; }

        public virtual ICollection<LOG> LOG1 { get; set; }

        public virtual ICollection<LOGALTERACAO> LOGALTERACAO { get; set; }

        public virtual ICollection<LOGGERAL> LOGGERAL { get; set; }

        public virtual ICollection<GRUPOENTREGA> GRUPOENTREGA { get; set; }

        public virtual ICollection<PEDIDOS> PEDIDOSCRIADOS { get; set; }

        public virtual ICollection<PAGAMENTOSPREVISTOS> PAGAMENTOSPREVISTOS { get; set; }
    }
}
