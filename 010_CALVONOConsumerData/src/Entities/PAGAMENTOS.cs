/*
 * Maps a payment row of the Firebird PAGAMENTOS table. It holds the amount, change, payment and
 * credit dates, fee percentage, card operator, authorization, NSU and installment data. It links
 * to the order, cash register, account category, contact, POS and the fiscal and payment requests.
 * FormaPagamentoOperadoraCartao builds a display label from the FORMASPAGAMENTO and
 * OPERADORACARTAO1 navigations, so it shows text only when these are loaded. The constructor
 * starts three collections as empty sets. PagamentosMetadata is the empty class named by
 * MetadataType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [MetadataType(typeof(PagamentosMetadata))]
    [Table("Firebird.PAGAMENTOS")]
    public class PAGAMENTOS
    {
        [NotMapped]
        public string FormaPagamentoOperadoraCartao 
        {
            get
            {
                // Each part is appended only when its navigation is not null. Example: form
                // "Cartão" with operator "Rede" gives "Cartão Rede", the operator alone gives
                // "Rede", and neither gives "".
                string descricao = "";
                if (this.FORMASPAGAMENTO != null)
                    descricao = descricao + this.FORMASPAGAMENTO.DESCRICAO;

                if (OPERADORACARTAO1 != null)
                {
                    // The space is added only when text comes before it, so an operator-only label
                    // has no leading space.
                    if (descricao != "")
                        descricao = descricao + " ";
                    descricao = descricao + OPERADORACARTAO1.NOME;
                }
                return descricao;
            }
        }

        /// <summary>
        /// The ITENSPEDIDO, CONTACORRENTE and PAGAMENTOPARCIAL collections start empty, so new
        /// payments can take children without a null check.
        /// </summary>
        public PAGAMENTOS()
        {
            this.CONTACORRENTE = new HashSet<CONTACORRENTE>();
            this.ITENSPEDIDO = new HashSet<ITENSPEDIDO>();
            this.PAGAMENTOPARCIAL = new HashSet<PAGAMENTOPARCIAL>();
        }

        [Key]
        public int CODIGO { get; set; }
        public int? CODIGOPEDIDO { get; set; }
        public int? CODIGOFORMAPAGAMENTO { get; set; }
        public decimal? VALOR { get; set; }
        public DateTime? DATAPAGAMENTO { get; set; }
        public int? CODIGOCONTATO { get; set; }
        public int? CODIGOCAIXA { get; set; }
        public int CODIGOCATEGORIACONTAS { get; set; }
        public int? CODIGOCONTACORRENTE { get; set; }
        /// <summary>
        /// The operator entity navigation is named OPERADORACARTAO1 because this short member
        /// already uses the name.
        /// </summary>
        public short? OPERADORACARTAO { get; set; }
        [StringLength(50)]
        public string NUMEROAUTORIZACAOCARTAO { get; set; }
        [StringLength(255)]
        public string OBSERVACAO { get; set; }
        public DateTime? DATADELETE { get; set; }
        public DateTime? DATACREDITO { get; set; }
        /// <summary>
        /// Not nullable, so a new instance starts at 0 until a value is set.
        /// </summary>
        public decimal PERCENTUALTAXA { get; set; }
        public int? CODSOLICPAGAMENTOFISCAL { get; set; }
        public long? NSUTRANSACAO { get; set; }
        public short? NROPARCELA { get; set; }
        [StringLength(255)]
        public string ADQUIRENTEMFE { get; set; }
        [StringLength(10)]
        public string BANDEIRAMFE { get; set; }
        public short? VERSAOREG { get; set; }
        public short? VERSAOSINC { get; set; }
        public long? CODTEFTRANPAYGO { get; set; }
        /// <summary>
        /// PREPAGO and INTEGRADOAUTOMACAO are one-character columns.
        /// </summary>
        [StringLength(1)]
        public string PREPAGO { get; set; }
        [StringLength(1)]
        public string INTEGRADOAUTOMACAO { get; set; }

        public virtual CAIXA CAIXA { get; set; }
        public virtual CATEGORIACONTAS CATEGORIACONTAS { get; set; }
        public virtual ICollection<CONTACORRENTE> CONTACORRENTE { get; set; }
        /// <summary>
        /// Single CONTACORRENTE reference, suffixed with 1 because the collection above already
        /// uses the name.
        /// </summary>
        public virtual CONTACORRENTE CONTACORRENTE1 { get; set; }
        public virtual CONTATOS CONTATOS { get; set; }
        public virtual FORMASPAGAMENTO FORMASPAGAMENTO { get; set; }
        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDO { get; set; }
        public virtual OPERADORACARTAO OPERADORACARTAO1 { get; set; }
        public virtual PEDIDOS PEDIDOS { get; set; }
        public virtual SOLICPAGAMENTOFISCAL SOLICPAGAMENTOFISCAL { get; set; }
        public virtual ICollection<PAGAMENTOPARCIAL> PAGAMENTOPARCIAL { get; set; }
        public decimal? VALORTROCO { get; set; }
        public int? CODIGOPOS { get; set; }
        public virtual POS POS { get; set; }
        public short? CODIGOESTACAO { get; set; }
        public int? CODSOLICPAGAMENTO { get; set; }
        public virtual SOLICITACAOPAGAMENTO SOLICITACAOPAGAMENTO { get; set; }
        public short? CODIGOCREDENCIADORACARTAO { get; set; }
    }

    /// <summary>
    /// Empty, so it adds no metadata to PAGAMENTOS.
    /// </summary>
    public class PagamentosMetadata
    { }
}
