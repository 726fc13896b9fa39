/*
 * Maps the CONTASPAGAR table in schema Firebird to an entity holding a payable's description,
 * PARCELA and TOTALPARCELAS numbers, due and payment dates, and amounts. It has navigations to its
 * category, bank account, supplier and the related CAIXAOPERACAO rows, and the collection starts
 * empty in the constructor.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("Firebird.CONTASPAGAR")]
    public partial class CONTASPAGAR
    {
        public CONTASPAGAR()
        {
            this.CAIXAOPERACAO = new HashSet<CAIXAOPERACAO>();
        }

        [Key]
        public int CODIGO { get; set; }

        /// <summary>
        /// This code is non-nullable, so every row carries a category code, while the supplier and
        /// bank account codes may be null.
        /// </summary>
        public int CODIGOCATEGORIACONTAS { get; set; }

        public int? CODIGOFORNECEDOR { get; set; }

        public int? CODIGOCONTABANCARIA { get; set; }

        [Required]
        [StringLength(80)]
        public string DESCRICAO { get; set; }

        public int PARCELA { get; set; }

        public int TOTALPARCELAS { get; set; }

        /// <summary>
        /// The date column type stores no time of day, so any time set here is lost after a save
        /// and reload.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime DATAVENCIMENTO { get; set; }

        public decimal VALOR { get; set; }

        [Column(TypeName = "date")]
        public DateTime? DATAPAGAMENTO { get; set; }

        /// <summary>
        /// DESCONTOS, JUROSMULTA and VALORPAGO are nullable and may stay null, unlike VALOR, which
        /// always holds an amount.
        /// </summary>
        public decimal? DESCONTOS { get; set; }

        public decimal? JUROSMULTA { get; set; }

        public decimal? VALORPAGO { get; set; }

        [StringLength(6)]
        public string COMPETENCIA { get; set; }

        public int? CODIGOREFERENCIA { get; set; }

        [StringLength(100)]
        public string OBSERVACAO { get; set; }

        public DateTime DATACADASTRO { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        public DateTime? DATADELETE { get; set; }

        public virtual ICollection<CAIXAOPERACAO> CAIXAOPERACAO { get; set; }

        public virtual CATEGORIACONTAS CATEGORIACONTAS { get; set; }

        public virtual CONTASBANCARIAS CONTASBANCARIAS { get; set; }

        public virtual FORNECEDORES FORNECEDORES { get; set; }
    }
}
