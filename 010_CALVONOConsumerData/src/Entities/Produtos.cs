/*
 * Maps the Firebird.PRODUTOS table to an entity, and a second partial part of the same class adds
 * unmapped computed properties built on the product's PRODUTODETALHE rows. Of the properties that
 * read those details, most count only rows whose DATADELETE is null. They also split on
 * PERSONALIZAVEL: a plain product takes its price, cost and barcode from a live detail, while a
 * customizable one reports null or a price range. The stock properties all start from
 * EstoqueEhControlado. ProdutosMetadata supplies display names and currency formatting through
 * MetadataType. Every computed property walks navigation properties, so those must be loaded, or
 * lazily loadable, when it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using CALVONO.Common;
using CALVONO.Common.Extensions;

namespace CALVONO.Consumer.Data.Entities {
    [MetadataType(typeof(ProdutosMetadata)), Table("Firebird.PRODUTOS")]
    public partial class PRODUTOS {

        /// <summary>
        /// Starts each of the seven collection navigations as an empty HashSet, so a new product
        /// can be filled before it is saved.
        /// </summary>
        public PRODUTOS() {
            this.ESTOQUE = new HashSet<ESTOQUE>();
            this.ITENSPEDIDO = new HashSet<ITENSPEDIDO>();
            this.PRODUTOCOMPLEMENTOETIQUETA = new HashSet<PRODUTOCOMPLEMENTOETIQUETA>();
            this.PRODUTODETALHE = new HashSet<PRODUTODETALHE>();
            this.CONFIGNFCE = new HashSet<CONFIGNFCE>();
            this.CONFIGNFCE1 = new HashSet<CONFIGNFCE>();
            this.CONFIGICMS2 = new HashSet<CONFIGICMS>();
        }

        [Key]
        public int CODIGO { get; set; }


        public int CODIGOETIQUETA { get; set; }


        [Required]
        [StringLength(100)]
        public string NOME { get; set; }


        /// <summary>
        /// PrecoVenda, QtdEstoque and EstoqueEhControlado below do not read PRECOVENDA,
        /// ESTOQUEATUAL or ESTOQUECONTROLADO on this row. They read the matching fields of the live
        /// PRODUTODETALHE row.
        /// </summary>
        public decimal PRECOVENDA { get; set; }


        public int ESTOQUEMINIMO { get; set; }


        public int ESTOQUEATUAL { get; set; }


        [Required]
        [StringLength(1)]
        public string ESTOQUECONTROLADO { get; set; }


        [Required]
        [StringLength(1)]
        public string DESCONTINUADO { get; set; }


        public decimal? PRECOCUSTO { get; set; }


        [StringLength(1)]
        public string ITEMPORKG { get; set; }


        [StringLength(15)]
        public string CODIGOPERSONALIZADO { get; set; }


        [Required]
        [StringLength(1)]
        public string ITEMCOZINHA { get; set; }


        [Required]
        [StringLength(1)]
        public string ISENTOTAXASERVICO { get; set; }


        /// <summary>
        /// New products default to "S" for this flag, as do CARDAPIODIGITAL and MELDANIA below.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string COMANDAMOBILE { get; set; } = "S";


        [Required]
        [StringLength(1)]
        public string CARDAPIODIGITAL { get; set; } = "S";


        [Required]
        [StringLength(1)]
        public string MELDANIA { get; set; } = "S";


        public int? CODIGOCOZINHA { get; set; }


        public short? CFOP { get; set; }


        [StringLength(3)]
        public string SITUACAOTRIBUTARIA { get; set; }


        public short? ORIGEMMERCADORIA { get; set; }


        /// <summary>
        /// Its type matches the short CODIGO key of MODALIDADEBCICMS, but no navigation to that
        /// entity is declared in this class.
        /// </summary>
        public short? MODALIDADEBCICMS { get; set; }


        [StringLength(8)]
        public string NCM { get; set; }


        public decimal? ALIQUOTATRANSPARENCIA { get; set; }


        public decimal? ALIQUOTAICMS { get; set; }


        public decimal? PERCENTUALREDUCAOBCICMS { get; set; }


        public short UTILIZANFCE { get; set; }


        public short USACONFIGICMS { get; set; }


        public short? CONFIGICMS { get; set; }


        [StringLength(7)]
        public string CEST { get; set; }


        [StringLength(500)]
        public string DESCRICAO { get; set; }


        [StringLength(5000)]
        public string MODOPREPARO { get; set; }


        [StringLength(2)]
        public string SITUACAOTRIBUTARIAPIS { get; set; }


        [StringLength(2)]
        public string SITUACAOTRIBUTARIACOFINS { get; set; }


        public int? CODIGOPRODUTOTIPO { get; set; }


        public bool PERSONALIZAVEL { get; set; }


        public decimal? ALIQUOTAPIS { get; set; }


        [StringLength(1)]
        public string TIPOALIQUOTAPIS { get; set; }


        public decimal? ALIQUOTACOFINS { get; set; }


        [StringLength(1)]
        public string TIPOALIQUOTACOFINS { get; set; }


        public short? VERSAOREG { get; set; }


        public short? VERSAOSINC { get; set; }


        public int? VALIDADEDIAS { get; set; }


        public short ORDEM { get; set; }


        public short? CODINDICADORPRODUCAO { get; set; }


        [StringLength(10)]
        public string CODBENEFISCAL { get; set; }


        [StringLength(10)]
        public string CODCREDPRESUMIDO { get; set; }


        public decimal? PERCREDPRESUMIDO { get; set; }


        public short? CODIGOUNIDADECOMERCIAL { get; set; }


        /// <summary>
        /// The navigation carries a 1 suffix because the scalar CFOP code already uses that name.
        /// CONFIGICMS1, SITUACAOTRIBUTARIACOFINS1 and SITUACAOTRIBUTARIAPIS1 follow the same
        /// pattern.
        /// </summary>
        public virtual CFOP CFOP1 { get; set; }


        public virtual CONFIGICMS CONFIGICMS1 { get; set; }


        public virtual COZINHAS COZINHAS { get; set; }


        public virtual ICollection<ESTOQUE> ESTOQUE { get; set; }


        public virtual ETIQUETAS ETIQUETAS { get; set; }


        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDO { get; set; }


        /// <summary>
        /// It is marked Obsolete, but the constructor still starts it as an empty set.
        /// </summary>
        [Obsolete]
        public virtual ICollection<PRODUTOCOMPLEMENTOETIQUETA> PRODUTOCOMPLEMENTOETIQUETA { get; set; }


        public virtual ICollection<PRODUTODETALHE> PRODUTODETALHE { get; set; }


        public virtual ICollection<CONFIGNFCE> CONFIGNFCE { get; set; }


        public virtual ICollection<CONFIGNFCE> CONFIGNFCE1 { get; set; }


        public virtual ICollection<CONFIGICMS> CONFIGICMS2 { get; set; }


        public virtual PRODUTOTIPO PRODUTOTIPO { get; set; }


        public virtual SITUACAOTRIBUTARIACOFINS SITUACAOTRIBUTARIACOFINS1 { get; set; }


        public virtual SITUACAOTRIBUTARIAPIS SITUACAOTRIBUTARIAPIS1 { get; set; }


        public virtual UNIDADECOMERCIALIZACAO UNIDADECOMERCIALIZACAO1 { get; set; }


        public virtual PRODUTOSPRECOS PRODUTOSPRECOS { get; set; }


        [StringLength(3)]
        public string EXTIPI { get; set; }


        /// <summary>
        /// 36 characters is the length of a Guid in its standard hyphenated text form.
        /// </summary>
        [StringLength(36)]
        public string CODIGOGUID { get; set; }

    }

    /// <summary>
    /// Through the MetadataType on PRODUTOS, each attribute here applies to the entity property
    /// with the same name. For example, CODIGO is displayed as "Código" and both prices are
    /// formatted as currency.
    /// </summary>
    public class ProdutosMetadata {

        [Display( Name = "Código" )]
        public int CODIGO { get; set; }

        public int CODIGOETIQUETA { get; set; }

        public string NOME { get; set; }

        [DataType( DataType.Currency )]
        [Display( Name = "Preço de Venda" )]
        public decimal PRECOVENDA { get; set; }

        public int ESTOQUEMINIMO { get; set; }

        public int ESTOQUEATUAL { get; set; }

        public string ESTOQUECONTROLADO { get; set; }

        public string DESCONTINUADO { get; set; }

        [DataType( DataType.Currency )]
        [Display( Name = "Preço de Custo" )]
        public decimal? PRECOCUSTO { get; set; }

        public string ITEMPORKG { get; set; }

        public string CODIGOPERSONALIZADO { get; set; }

        public string ITEMCOZINHA { get; set; }

        public string ISENTOTAXASERVICO { get; set; }

        public int? CODIGOCOZINHA { get; set; }

        public short? CFOP { get; set; }

        public string SITUACAOTRIBUTARIA { get; set; }

        public short? ORIGEMMERCADORIA { get; set; }

        public short? MODALIDADEBCICMS { get; set; }

        public string NCM { get; set; }

        public decimal? ALIQUOTATRANSPARENCIA { get; set; }

        public decimal? ALIQUOTAICMS { get; set; }

        public decimal? PERCENTUALREDUCAOBCICMS { get; set; }

        public bool UTILIZANFCE { get; set; }

        public bool USACONFIGICMS { get; set; }

        public short? CONFIGICMS { get; set; }

        public string CEST { get; set; }

        public string DESCRICAO { get; set; }

        public string COMANDAMOBILE { get; set; }

        public string CARDAPIODIGITAL { get; set; }

        public string MELDANIA { get; set; }

        public string EXTIPI { get; set; }

    }
}




namespace CALVONO.Consumer.Data.Entities {    
    using System;
    using System.Collections.Generic;
    using System.Linq;


    public partial class PRODUTOS {

        [NotMapped]
        public bool Indisponivel {
            get {

                // A product whose stock is not controlled always counts as available. A null
                // quantity also counts as available.
                if (EstoqueEhControlado) {

                    // The quantity is read once into tmpQtd and then tested. For example, a
                    // controlled product with 0 or -2 units is unavailable, and one with 0.5 units
                    // is not.
                    var tmpQtd = QtdEstoque;

                    return (tmpQtd <= 0.00M && tmpQtd != null);

                }
                else {

                    return false;

                }

            }
        }

        /// <summary>
        ///     Verificar se o produto é por quilo (kg) ou litro (l)
        /// </summary>
        [NotMapped]
        public bool PorKgOuLt {
            get {
                // SIGLA is read through UNIDADECOMERCIALIZACAO1, so that navigation must be loaded
                // and non-null; otherwise this line throws NullReferenceException.
                return UNIDADECOMERCIALIZACAO1.SIGLA.In( "kg", "l" );
            }
        }

        /// <summary>
        ///     Retorna se o estoque é controlado ou não
        /// </summary>
        [NotMapped]
        public bool EstoqueEhControlado {
            get {

                // Stock counts as controlled only when exactly one detail is live and that
                // detail's ESTOQUECONTROLADO is true. Zero live details, or two or more, give
                // false. The && short-circuits, so FirstOrDefault is dereferenced only after the
                // count has proved that a row exists.
                return this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).Count() == 1
                    && this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).FirstOrDefault().ESTOQUECONTROLADO;

            }

        }

        /// <summary>
        ///     Retorna o preço de custo do produto
        /// </summary> 
        [NotMapped]
        public decimal? PrecoCusto {
            get {

                // A customizable product has no single cost, so it returns null.
                if (this.PERSONALIZAVEL) {
                    return null;
                } else {
                    // This uses whichever live detail the collection yields first and turns a
                    // missing cost into 0. The result is null only when no detail is live, through
                    // the ?. operator.
                    return this.PRODUTODETALHE.Where( p => p.DATADELETE == null ).FirstOrDefault()?.PRECOCUSTO.GetValueOrDefault();
                }

            }
        }

        /// <summary>
        ///     Retorna o preço de venda do produto; caso seja personalizável retorna null.
        /// </summary>
        [NotMapped]
        public decimal? PrecoVenda {
            get {

                if (!this.PERSONALIZAVEL) {

                    // Unlike PrecoCusto, the price is passed through unchanged. Null comes either
                    // from a customizable product or from having no live detail.
                    return this.PRODUTODETALHE.Where( p => p.DATADELETE == null ).FirstOrDefault()?.PRECOVENDA;

                } else {

                    return null;

                }

            }

        }

        [NotMapped]
        public string CodigoBarra {
            get {

                if (!this.PERSONALIZAVEL) {

                    // This follows the same first-live-detail rule as PrecoVenda. A customizable
                    // product has no single barcode and gets null.
                    return this.PRODUTODETALHE.Where( p => p.DATADELETE == null ).FirstOrDefault()?.CODIGOBARRA;

                } else {

                    return null;

                }

            }

        }


        [NotMapped]
        public string TipoProdutoPersonalizado {

            get {

                // This does not filter on DATADELETE: it takes the first detail in any state and
                // follows PRODUTOTAMANHO to PRODUTOPERSONALIZADO, both of which must be loaded. A
                // plain product, or one without details, gets an empty string.
                if (this.PERSONALIZAVEL && this.PRODUTODETALHE.Count() > 0) {

                    return this.PRODUTODETALHE.FirstOrDefault().PRODUTOTAMANHO.PRODUTOPERSONALIZADO.DESCRICAO;

                }else {

                    return "";

                }

            }

        }

        [NotMapped]
        public string NomeExtendido {

            get {

                // The condition matches TipoProdutoPersonalizado's, so the prefix is never that
                // property's empty fallback. For example, type "Grande" and NOME "Suco" give
                // "Grande Suco".
                if (this.PERSONALIZAVEL && this.PRODUTODETALHE.Count() > 0) {

                    return $"{ TipoProdutoPersonalizado } { NOME }";

                }
                else {

                    return NOME;

                }

            }

        }

        [NotMapped]
        public string NomeComCategoriaFormatado {
           // The ETIQUETAS description is wrapped in inline backcolor, color and size tags ahead
           // of NomeExtendido. ETIQUETAS must be loaded, or this access throws.
           get { return $"<backcolor=AliceBlue><color=DarkGray><size=-1> { this.ETIQUETAS.DESCRICAO } </size></color></backcolor> { NomeExtendido }"; }
        }

        [NotMapped]
        public string NomeComCategoriaFormatadoAndEstoque {

            get {

                var estoqueDescricao = "";

                // The suffix is added only when stock is controlled and the quantity is at or
                // below zero; for example, 0 units appends " (Indisponível)". A positive or null
                // quantity falls back to NomeComCategoriaFormatado.
                if( this.QtdEstoque != null ) {

                    if( this.QtdEstoque.Value <= 0.00M ) {

                        estoqueDescricao = " (Indisponível)";

                    }

                }
                
                if( estoqueDescricao == "" ) {

                    return NomeComCategoriaFormatado;

                }
                else {

                    // A marked product gets a WhiteSmoke category background and grays out the
                    // whole name, not only the category.
                    return $"<backcolor=WhiteSmoke><color=DarkGray><size=-1> { this.ETIQUETAS.DESCRICAO } </size></color></backcolor> <color=DarkGray>{ NomeExtendido + estoqueDescricao }</color>";

                }
                
            }

        }


        /// <summary>
        ///     Retornar a quantidade de estoque, caso não seja controlado retornar null.
        /// </summary>
        [NotMapped]
        public decimal? QtdEstoque {

            get {

                if (this.EstoqueEhControlado) {

                    // This repeats the one-live-detail check that EstoqueEhControlado already
                    // required. The Sum therefore covers a single row and equals that row's
                    // ESTOQUEATUAL.
                    if( this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).Count() == 1) {

                        return this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).Sum( p => p.ESTOQUEATUAL ).ToDecimal();

                    }

                }

                return null;

            }

        }

        /// <summary>
        ///     Retorna o estoque mínimo
        /// </summary>
        [NotMapped]
        public decimal? QtdEstoqueMinimo {

            get {

                if (this.EstoqueEhControlado) {

                    if( this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).Count() == 1) {

                        // This uses the same rule as QtdEstoque but reads ESTOQUEMINIMO. It
                        // returns null when stock is not controlled.
                        return this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).Sum( p => p.ESTOQUEMINIMO ).ToDecimal();

                    }

                }

                return null;

            }

        }


        /// <summary>
        ///     Retorna a situação do estoque do produto, caso não seja controlado retornar uma string vazia.
        /// </summary>
        [NotMapped]
        public string SituacaoEstoque {

            get {

                if (this.EstoqueEhControlado) {

                    if( this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).Count() == 1) {

                        // These are the same single-row sums as QtdEstoque and QtdEstoqueMinimo,
                        // computed inline.
                        decimal tmpQtd = this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).Sum( p => p.ESTOQUEATUAL ).ToDecimal();
                        decimal tmpQtdDesejavel = this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).Sum( p => p.ESTOQUEMINIMO ).ToDecimal();
                        // The checks run in order, so zero or negative stock is reported as
                        // insufficient before it is compared with the minimum. For example,
                        // current 3 with minimum 5 is below minimum, and 5 with 5 is regular.
                        if( tmpQtd <= 0.00M ) return "Estoque insuficiente";
                        if( tmpQtd < tmpQtdDesejavel ) return "Estoque abaixo do mínimo";
                        if( tmpQtd >= tmpQtdDesejavel ) return "Estoque regular";
                        return "";

                    }else {

                        if(this.PRODUTODETALHE.Where( p => !p.DATADELETE.HasValue ).Count() > 1) {

                            return "Produto com estoque de insumos";

                        }else {

                            return "Produto excluído";

                        }

                    }

                }else {

                    // When stock is not controlled, this fixed text is returned instead of an
                    // empty string.
                    return "Não possui controle de estoque";

                }


            }

        }


        /// <summary>
        ///     Retorna o preco de venda em texto formatado. Caso seja personalizado irá retornar um range de preço entre o MIN e MAX.
        /// </summary>
        [NotMapped]
        public string PrecoVendaTexto {

            get {

                if (!this.PERSONALIZAVEL) {

                    // For a plain product this is the first live detail's price with two decimals
                    // and the current culture's separators. It is null when no detail is live.
                    return this.PRODUTODETALHE.Where( p => p.DATADELETE == null ).FirstOrDefault()?.PRECOVENDA.ToString("n2");

                }else {

                    // Range over live, unpaused details whose size is also live, e.g. "25.00 -
                    // 48.00". An empty set gives 0.00 for both ends of the range.
                    return $"{ this.PRODUTODETALHE.Where( w => w.DATADELETE == null && w.DATAPAUSADO == null && w.PRODUTOTAMANHO.DATADELETE == null ).Select( m => m.PRECOVENDA ).DefaultIfEmpty().Min().ToDecimal().ToString("n2") } - { this.PRODUTODETALHE.Where( w => w.DATADELETE == null && w.DATAPAUSADO == null && w.PRODUTOTAMANHO.DATADELETE == null ).Select( m => m.PRECOVENDA ).DefaultIfEmpty().Max().ToDecimal().ToString("n2") }";

                }

            }

        }

    }
}
