/*
 * Maps one row of the Firebird.OPERADORACARTAO table to an entity with a short key, a required
 * name of at most 255 characters, an integer fiscal code and four child collections. The
 * constructor fills each collection with an empty HashSet, so a new instance can take child rows
 * before anything is loaded.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.OPERADORACARTAO")]
    public partial class OPERADORACARTAO
    {
        public OPERADORACARTAO()
        {
            // Because these sets start empty, code that adds payment rows to a new instance never
            // needs a null check.
            this.FORMAPAGAMENTOPRAZO = new HashSet<FORMAPAGAMENTOPRAZO>();
            this.PAGAMENTOS = new HashSet<PAGAMENTOS>();
            this.PAGAMENTOSPREVISTOS = new HashSet<PAGAMENTOSPREVISTOS>();
            this.SOLICITACAOPAGAMENTO = new HashSet<SOLICITACAOPAGAMENTO>();
        }
    
        [Key]
        public short CODIGO { get; set; }
        [Required]
        [StringLength(255)]
        public string NOME { get; set; }
        /// <summary>
        /// This field is not nullable, so a new instance carries 0 until it is set.
        /// </summary>
        public int CODIGOFISCAL { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
    
        public virtual ICollection<FORMAPAGAMENTOPRAZO> FORMAPAGAMENTOPRAZO { get; set; }
        public virtual ICollection<PAGAMENTOS> PAGAMENTOS { get; set; }
        public virtual ICollection<PAGAMENTOSPREVISTOS> PAGAMENTOSPREVISTOS { get; set; }
        public virtual ICollection<SOLICITACAOPAGAMENTO> SOLICITACAOPAGAMENTO { get; set; }
    }
    
}
