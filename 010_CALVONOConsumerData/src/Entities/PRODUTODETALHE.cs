/*
 * Maps a PRODUTODETALHE row, which pairs a product with an optional size and carries its price,
 * stock, channel flags, pause date and online-catalogue send time. It also derives display names
 * and stock wording from the row and its navigations. The name properties read through PRODUTOS,
 * and for customizable products through PRODUTOTAMANHO and its PRODUTOPERSONALIZADO. Those
 * relations must therefore be loaded, or a NullReferenceException follows.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [MetadataType(typeof(ProdutoDetalheMetadata))]
    [Table("Firebird.PRODUTODETALHE")]
    public class PRODUTODETALHE
    {
        [NotMapped]
        public string NomeExtendido
        {
            get
            {
                // For a customizable product the name joins type, product name and size
                // abbreviation. For example, Pizza, Calabresa and G give Pizza Calabresa G. For
                // any other product it is just the product name.
                return PRODUTOS.PERSONALIZAVEL
                    ? $"{TipoProdutoPersonalizado} {PRODUTOS.NOME} {PRODUTOTAMANHO.SIGLA}"
                    : PRODUTOS.NOME;
            }
        }

        [NotMapped]
        public string NomeExtendidoTamanho
        {
            get
            {
                // Works like NomeExtendido but uses the size's full description instead of its
                // abbreviation.
                return PRODUTOS.PERSONALIZAVEL
                    ? $"{TipoProdutoPersonalizado} {PRODUTOS.NOME} {PRODUTOTAMANHO.DESCRICAO}"
                    : PRODUTOS.NOME;
            }
        }

        [NotMapped]
        public string TipoProdutoPersonalizado
        {
            get
            {
                // Empty for ordinary products, so PRODUTOTAMANHO is dereferenced only when
                // PERSONALIZAVEL is true.
                return PRODUTOS.PERSONALIZAVEL
                    ? PRODUTOTAMANHO.PRODUTOPERSONALIZADO.DESCRICAO
                    : "";
            }
        }

        [NotMapped]
        public string ProdutoTipoDescricao => PRODUTOS.PRODUTOTIPO.DESCRICAO;

        [NotMapped]
        public string TamanhoComSigla
        {
            get
            {
                // Unlike the name properties, this one tolerates a missing size and returns an
                // empty string.
                if (PRODUTOTAMANHO == null) return "";

                // Example: description Grande and abbreviation G give Grande (G).
                return PRODUTOTAMANHO.DESCRICAO + " (" + PRODUTOTAMANHO.SIGLA + ")";
            }
        }

        [NotMapped]
        public bool Pausado => DATAPAUSADO.HasValue;

        [NotMapped]
        public string SituacaoEstoque
        {
            get
            {
                if (ESTOQUECONTROLADO)
                {
                    // Zero or negative stock is reported first, even when the minimum is also zero
                    // or below.
                    if (ESTOQUEATUAL <= 0m)
                    {
                        return "Estoque insuficiente";
                    }
                    else if (ESTOQUEATUAL < ESTOQUEMINIMO)
                    {
                        // Example: current 3 with minimum 5 gives this message, while current 5
                        // with minimum 5 gives Estoque regular.
                        return "Estoque abaixo do mínimo";
                    }
                    else if (ESTOQUEATUAL >= ESTOQUEMINIMO)
                    {
                        return "Estoque regular";
                    }
                }
                else
                {
                    return "Não possui controle de estoque";
                }

                // Reached only when stock is controlled and a null ESTOQUEATUAL or ESTOQUEMINIMO
                // makes each lifted comparison false. For example, current 3 with no minimum ends
                // here.
                return "";
            }
        }

        public PRODUTODETALHE()
        {
        	// Each collection starts empty. ITENSDAFICHA and FICHASDOITEM are two separate roles
        	// of the same related type, and so are the two PRODUTODETALHECOMPLEMENTO sets.
        	CAMPANHAITENSCOMPRA = new HashSet<CAMPANHAITENSCOMPRA>();
        	CAMPANHAITENSTROCA = new HashSet<CAMPANHAITENSTROCA>();
        	COMBOITEM = new HashSet<COMBOITEM>();
        	COMBOITEMOPCAO = new HashSet<COMBOITEMOPCAO>();
        	ESTOQUEMOVIMENTACAO = new HashSet<ESTOQUEMOVIMENTACAO>();
        	ITENSPEDIDO = new HashSet<ITENSPEDIDO>();
        	this.ITENSDAFICHA = new HashSet<PRODUTOFICHA>();
        	this.FICHASDOITEM = new HashSet<PRODUTOFICHA>();
        	PROMOCAOPRODUTODETALHE = new HashSet<PROMOCAOPRODUTODETALHE>();
        	WIZARDOPCOES = new HashSet<WIZARDOPCOES>();
        	ITEMPEDIDOFICHA = new HashSet<ITEMPEDIDOFICHA>();
        	PRODUTODETALHECOMPLEMENTOS_ProdVinculados = new HashSet<PRODUTODETALHECOMPLEMENTO>();
        	PRODUTODETALHECOMPLEMENTOS_ComplVinculados = new HashSet<PRODUTODETALHECOMPLEMENTO>();
        }
    
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPRODUTO { get; set; }
        public Nullable<int> CODIGOPRODUTOTAMANHO { get; set; }
        public Nullable<decimal> PRECOCUSTO { get; set; }
        public decimal PRECOVENDA { get; set; }
        public Nullable<decimal> ESTOQUEATUAL { get; set; }
        public Nullable<decimal> ESTOQUEMINIMO { get; set; }
        /// <summary>
        /// When this is false, SituacaoEstoque ignores ESTOQUEATUAL and ESTOQUEMINIMO.
        /// </summary>
        public bool ESTOQUECONTROLADO { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        [StringLength(14)]
        public string CODIGOBARRA { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
        public bool DESKTOP { get; set; }
        public bool COMANDAMOBILE { get; set; }
        public bool CARDAPIODIGITAL { get; set; }
        public bool MELDANIA { get; set; }
        public bool TOTEM { get; set; }
        public Nullable<System.DateTime> DATAPAUSADO { get; set; }
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        /// <summary>
        /// Moment the row was last sent to the online catalogue; null while still pending.
        /// </summary>
        public Nullable<System.DateTime> ULTIMOENVIOEM { get; set; }

        public virtual ICollection<CAMPANHAITENSCOMPRA> CAMPANHAITENSCOMPRA { get; set; }
        public virtual ICollection<CAMPANHAITENSTROCA> CAMPANHAITENSTROCA { get; set; }
        public virtual ICollection<COMBOITEM> COMBOITEM { get; set; }
        public virtual ICollection<COMBOITEMOPCAO> COMBOITEMOPCAO { get; set; }
        public virtual ICollection<ESTOQUEMOVIMENTACAO> ESTOQUEMOVIMENTACAO { get; set; }
        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDO { get; set; }
        public virtual ICollection<PRODUTOFICHA> ITENSDAFICHA { get; set; }
        public virtual ICollection<PRODUTOFICHA> FICHASDOITEM { get; set; }
        public virtual PRODUTODETALHEWIZARD PRODUTODETALHEWIZARD { get; set; }
        public virtual PRODUTOS PRODUTOS { get; set; }
        public virtual PRODUTOTAMANHO PRODUTOTAMANHO { get; set; }
        public virtual ICollection<PROMOCAOPRODUTODETALHE> PROMOCAOPRODUTODETALHE { get; set; }
        public virtual ICollection<WIZARDOPCOES> WIZARDOPCOES { get; set; }
        public virtual ICollection<ITEMPEDIDOFICHA> ITEMPEDIDOFICHA { get; set; }
        public virtual ICollection<PRODUTODETALHECOMPLEMENTO> PRODUTODETALHECOMPLEMENTOS_ComplVinculados { get; set; }
        public virtual ICollection<PRODUTODETALHECOMPLEMENTO> PRODUTODETALHECOMPLEMENTOS_ProdVinculados { get; set; }
    }

    /// <summary>
    /// Empty, so MetadataType adds no rules to PRODUTODETALHE.
    /// </summary>
    public class ProdutoDetalheMetadata
    {
    }
}
