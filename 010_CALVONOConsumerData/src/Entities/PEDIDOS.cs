/*
 * Maps a PEDIDOS row, an order with its amounts, dates, contacts and many related collections. It
 * adds unmapped properties that are worked out from those columns for display. These properties
 * are recomputed on each read, so they need no saving and follow any change to a column at once.
 * The duration values also read the local clock while the order has no closing date.
 * PedidosMetadata, attached by MetadataType, limits the number of people to between 1 and 99.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [MetadataType(typeof(PedidosMetadata))]
    [Table("Firebird.PEDIDOS")]
    public class PEDIDOS
    {
        /// <summary>
        /// Unmapped and never set in this class, so it holds whatever a caller assigns and is never
        /// saved.
        /// </summary>
        [NotMapped]
        public decimal TaxaServico { get; set; }
        
        [NotMapped]
        public decimal ValorFinal
        {
            get
            {
                decimal retorno = 0m;

                // A stored VALORTOTAL wins outright, and the parts are not consulted.
                if (VALORTOTAL != null)
                {
                    retorno = VALORTOTAL.Value;
                }
                else
                {
                    // Otherwise the total is rebuilt. Delivery, items, service, change and VAT are
                    // added and both discounts subtracted, with each missing part counting as
                    // zero. Example: delivery 5, items 40, service 4, discount 3 and the rest null
                    // give 46.
                    retorno = VALORENTREGA + (VALORTOTALITENS ?? 0) + (TOTALSERVICO ?? 0) + (VALORTROCO ?? 0) +
                              (VALORIVA ?? 0) - (TOTALDESCONTO ?? 0) - (TOTALDESCONTOICMSDESON ?? 0);
                }

                return retorno;
            }
        }

        [NotMapped]
        public string Tipo => NUMERO switch
            {
                -2 => "Caixa",
                -1 => "Balcão",
                0 => "Delivery",
                _ => "Mesa/Comanda"
            };

        [NotMapped]
        public string Status => CODIGOCONTATOFIADO != null
            ? "Finalizado Fiado"
            : (DATAFECHAMENTO != null ? "Finalizado Pago" : "Em Aberto");

        [NotMapped]
        public TimeSpan Duracao => (DATAFECHAMENTO ?? DateTime.Now) - DATAABERTURA;

        [NotMapped]
        public string DuracaoText => Duracao switch
        {
            _ when Duracao < TimeSpan.FromMinutes(1) => Duracao.ToString(@"s\s"),
            _ when Duracao < TimeSpan.FromHours(1) => Duracao.ToString(@"m\m\ s\s"),
            _ when Duracao < TimeSpan.FromDays(1) => Duracao.ToString(@"h\h\ m\m\ s\s"),
            _ => Duracao.ToString(@"d\d\ h\h\ m\m\ s\s")
        };

        [NotMapped]
        public bool EstaAberto => DATAFECHAMENTO == null && DATADELETE == null;

        public PEDIDOS()
        {
        	// Empty sets let callers add related rows to a new order without null checks.
        	CONTACORRENTE = new HashSet<CONTACORRENTE>();
        	IFOODPEDIDO = new HashSet<IFOODPEDIDO>();
        	ITENSPEDIDO = new HashSet<ITENSPEDIDO>();
        	LOG = new HashSet<LOG>();
        	MELDANIAPEDIDO = new HashSet<MELDANIAPEDIDO>();
        	NFCE = new HashSet<NFCE>();
        	PAGAMENTOS = new HashSet<PAGAMENTOS>();
        	PEDIDOMESAS = new HashSet<PEDIDOMESAS>();
        	SOLICPAGAMENTOFISCAL = new HashSet<SOLICPAGAMENTOFISCAL>();
        	CAMPANHAEXTRATO = new HashSet<CAMPANHAEXTRATO>();
        	PAGAMENTOSPREVISTOS = new HashSet<PAGAMENTOSPREVISTOS>();
        	SOLICITACAOPAGAMENTO = new HashSet<SOLICITACAOPAGAMENTO>();
        }
    
        [Key]
        public int CODIGO { get; set; }
        public Nullable<int> CODIGOCOLABORADOR { get; set; }
        public System.DateTime DATAABERTURA { get; set; }
        public Nullable<System.DateTime> DATAFECHAMENTO { get; set; }
        public Nullable<int> NUMERO { get; set; }
        [StringLength(50)]
        public string NOME { get; set; }
        public Nullable<decimal> SUBTOTALPAGO { get; set; }
        public Nullable<decimal> TOTALSERVICO { get; set; }
        public Nullable<decimal> VALORTOTALITENS { get; set; }
        public Nullable<decimal> TOTALDESCONTO { get; set; }
        public Nullable<decimal> TOTALDESCONTOICMSDESON { get; set; }
        public Nullable<int> CODIGOCONTATOFIADO { get; set; }
        public decimal VALORENTREGA { get; set; }
        public Nullable<int> CODIGOCONTATOCLIENTE { get; set; }
        /// <summary>
        /// Required rejects null and, by default, empty strings, so TAG, CONTASOLICITADA and
        /// IMPRESSAOSOLICITADA each need at least one character.
        /// </summary>
        [Required]
        [StringLength(4)]
        public string TAG { get; set; }
        public Nullable<short> TIPODOCUMENTODESTINATARIO { get; set; }
        [StringLength(20)]
        public string NUMERODOCUMENTODESTINATARIO { get; set; }
        public Nullable<short> NOTAEMITIDA { get; set; }
        [Required]
        [StringLength(1)]
        public string CONTASOLICITADA { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<int> SENHA { get; set; }
        [Required]
        [StringLength(1)]
        public string IMPRESSAOSOLICITADA { get; set; }
        public int QUANTIDADEPESSOAS { get; set; }
        public int CODIGOPEDIDOORIGEM { get; set; }
        public Nullable<decimal> PERCENTUALDESCONTO { get; set; }
        public Nullable<decimal> PERCENTUALTAXASERVICO { get; set; }
        public Nullable<decimal> TOTALACRESCIMO { get; set; }
        public Nullable<decimal> VALORTROCO { get; set; }
        public string MAQUINAIDFULL { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
        public Nullable<int> CODIGOCUPOM { get; set; }
        public Nullable<int> CODIGOUSUARIOCRIADOR { get; set; }
        public Nullable<decimal> VALORIVA { get; set; }
        public Nullable<decimal> VALORTOTAL { get; set; }
        public short ICMSDESONDIMINUIVALORNF { get; set; }
        /// <summary>
        /// Range skips null, so a missing table number is valid. The upper bound 32767 is the
        /// largest short.
        /// </summary>
        [Range(1, 32767)]
        public Nullable<short> NUMEROMESA { get; set; }
    
        public virtual ICollection<CONTACORRENTE> CONTACORRENTE { get; set; }
        public virtual CONTATOS CONTATOS { get; set; }
        public virtual CONTATOS CONTATOSCOLABORADOR { get; set; }
        public virtual CONTATOS CONTATOSFIADO { get; set; }
        public virtual DELIVERY DELIVERY { get; set; }
        public virtual PEDIDOGRUPOENTREGA PEDIDOGRUPOENTREGA { get; set; }
        public virtual TIPODOCUMENTODESTINATARIO TIPODOCUMENTODESTINATARIO1 { get; set; }
        public virtual ICollection<IFOODPEDIDO> IFOODPEDIDO { get; set; }
        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDO { get; set; }
        public virtual ICollection<LOG> LOG { get; set; }
        public virtual ICollection<MELDANIAPEDIDO> MELDANIAPEDIDO { get; set; }
        public virtual ICollection<NFCE> NFCE { get; set; }
        public virtual ICollection<NFE> NFE { get; set; }
        public virtual ICollection<PAGAMENTOS> PAGAMENTOS { get; set; }
        public virtual PEDIDOCARDAPIO PEDIDOCARDAPIO { get; set; }
        public virtual ICollection<PEDIDOMESAS> PEDIDOMESAS { get; set; }
        public virtual PEDIDOORIGEM PEDIDOORIGEM { get; set; }
        public virtual PEDIDOUTM PEDIDOUTM { get; set; }
        public virtual ICollection<SOLICPAGAMENTOFISCAL> SOLICPAGAMENTOFISCAL { get; set; }
        public virtual CUPOM CUPOM { get; set; }
        public virtual ICollection<CAMPANHAEXTRATO> CAMPANHAEXTRATO { get; set; }
        public virtual ICollection<PAGAMENTOSPREVISTOS> PAGAMENTOSPREVISTOS { get; set; }
        public virtual USUARIOS USUARIOCRIADOR { get; set; }
        public virtual ICollection<SOLICITACAOPAGAMENTO> SOLICITACAOPAGAMENTO { get; set; }
        public virtual ICollection<NFXML> NFXML { get; set; }
    }

    public class PedidosMetadata
    {
        /// <summary>
        /// Through MetadataType, validation requires between 1 and 99 people per order.
        /// </summary>
        [Display(Name = "Qtd. Pessoas")]
        [Range(1, 99)]
        public int QUANTIDADEPESSOAS { get; set; }
    }
}
