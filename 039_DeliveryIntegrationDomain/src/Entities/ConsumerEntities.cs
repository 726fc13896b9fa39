/*
 * Entity classes for the Consumer's tables that the hub reads and writes, each mapped through
 * Table and Key attributes to a table and its primary key, with only the columns the hub uses.
 * Most links between tables are plain code columns that the repositories match by hand:
 * PEDIDOS.CODIGO is matched by DELIVERY.CODIGOPEDIDO, ITENSPEDIDO.CODIGOPEDIDO and
 * PAGAMENTOS.CODIGOPEDIDO. Only four links are declared as navigation properties: item to
 * PEDIDOORIGEM, PRODUTODETALHE to PRODUTOS, WIZARDPERGUNTAS to its WIZARD rows, and WIZARDOPCOES
 * to its question. Key types differ by table (int or short), and a foreign code column uses the
 * same type as the key it matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DeliveryIntegration.Domain.Entities
{
    // Tabelas do Consumer lidas pelo hub, com as colunas que ele usa.

    [Table("PEDIDOS")]
    public class PEDIDOS
    {
        [Key]
        public int CODIGO { get; set; }
        /// <summary>
        /// Nullable, so an order row can exist without a number or password; readers must handle
        /// null.
        /// </summary>
        public int? NUMERO { get; set; }
        public int? SENHA { get; set; }
        public string NOME { get; set; }
        public DateTime DATAABERTURA { get; set; }
        public int? CODIGOCONTATOCLIENTE { get; set; }
        /// <summary>
        /// Unlike the other totals this value is not nullable, so a missing delivery fee reads as
        /// 0.
        /// </summary>
        public decimal VALORENTREGA { get; set; }
        public decimal? TOTALSERVICO { get; set; }
        public decimal? TOTALDESCONTO { get; set; }
        public decimal? VALORTOTALITENS { get; set; }
        public decimal? VALORTOTAL { get; set; }
    }

    [Table("DELIVERY")]
    public class DELIVERY
    {
        /// <summary>
        /// The key is the order code itself, so an order has at most one DELIVERY row, and its code
        /// is the value to look it up by.
        /// </summary>
        [Key]
        public int CODIGOPEDIDO { get; set; }
        public string NOME { get; set; }
        public int? CODIGOCONTATO { get; set; }
        /// <summary>
        /// Refers to ENDERECO.CODIGO, where only the coordinates are mapped; the address text is
        /// copied into the columns below.
        /// </summary>
        public int? CODIGOENDERECO { get; set; }
        /// <summary>
        /// Holds the codes of TiposEntregaConsumer, for example 1 for Entregar and 3 for
        /// RetirarLoja.
        /// </summary>
        public int? CODIGOTIPOENTREGA { get; set; }
        public string ENDERECO { get; set; }
        public string NUMERO { get; set; }
        public string COMPLEMENTO { get; set; }
        public string BAIRRO { get; set; }
        public string CIDADE { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
        public string REFERENCIA { get; set; }
        public string OBSERVACAO { get; set; }
        public DateTime? PREPAROINICIADOEM { get; set; }
        public DateTime? ENTREGAPREVISTAEM { get; set; }
        public DateTime? ENTREGUEEM { get; set; }
        public DateTime? RETIRADAPREVISTAEM { get; set; }
    }

    [Table("CONFIG")]
    public class CONFIG
    {
        /// <summary>
        /// CONFIG is read through IConfigRepositorio.Get, which returns a single row instead of
        /// looking one up by this key.
        /// </summary>
        [Key]
        public short CODIGO { get; set; }
        public string NOMEESTABELECIMENTO { get; set; }
        public string ENDERECO { get; set; }
        public string NUMERO { get; set; }
        public string COMPLEMENTO { get; set; }
        public string BAIRRO { get; set; }
        public string CIDADE { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
        /// <summary>
        /// Nullable, so coordinates may be missing and callers that need a position must check both
        /// LAT and LON.
        /// </summary>
        public double? LAT { get; set; }
        public double? LON { get; set; }
    }

    [Table("ENDERECO")]
    public class ENDERECO
    {
        [Key]
        public int CODIGO { get; set; }
        public double? LAT { get; set; }
        public double? LON { get; set; }
    }

    [Table("ITENSPEDIDO")]
    public class ITENSPEDIDO
    {
        [Key]
        public int CODIGO { get; set; }
        public int? CODIGOPEDIDO { get; set; }
        /// <summary>
        /// Points to another ITENSPEDIDO row in the same order; root items have it null, and
        /// complements and children are found through it.
        /// </summary>
        public int? CODIGOPAI { get; set; }
        public int? CODIGOPRODUTODETALHE { get; set; }
        /// <summary>
        /// Item type code; the repository treats type 2 as a complement of the parent item.
        /// </summary>
        public int? CODIGOITEMPEDIDOTIPO { get; set; }
        public string NOMEPRODUTO { get; set; }
        public string DETALHES { get; set; }
        public decimal? QUANTIDADE { get; set; }
        public decimal? VALORUNITARIO { get; set; }
        public decimal? VALORITEM { get; set; }
        public decimal? VALORCOMPLEMENTO { get; set; }
        public decimal? VALORFILHO { get; set; }
        public decimal? VALORTOTAL { get; set; }
        public int? CODIGOPEDIDOORIGEM { get; set; }

        /// <summary>
        /// Ties the navigation property below to CODIGOPEDIDOORIGEM; it is null when that column is
        /// null.
        /// </summary>
        [ForeignKey(nameof(CODIGOPEDIDOORIGEM))]
        public virtual PEDIDOORIGEM PEDIDOORIGEM { get; set; }
    }

    [Table("PEDIDOORIGEM")]
    public class PEDIDOORIGEM
    {
        [Key]
        public int CODIGO { get; set; }
        public string DESCRICAO { get; set; }
    }

    [Table("PRODUTOS")]
    public class PRODUTOS
    {
        [Key]
        public int CODIGO { get; set; }
        public int? CODIGOPRODUTOTIPO { get; set; }
        /// <summary>
        /// Short, matching the short key of UNIDADECOMERCIALIZACAO.
        /// </summary>
        public short? CODIGOUNIDADECOMERCIAL { get; set; }
    }

    [Table("PRODUTODETALHE")]
    public class PRODUTODETALHE
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPRODUTO { get; set; }
        public int? CODIGOPRODUTOTAMANHO { get; set; }
        public string CODIGOBARRA { get; set; }
        public DateTime? DATADELETE { get; set; }

        /// <summary>
        /// Ties the PRODUTOS navigation to CODIGOPRODUTO, which is not nullable, so every detail
        /// names a product.
        /// </summary>
        [ForeignKey(nameof(CODIGOPRODUTO))]
        public virtual PRODUTOS PRODUTOS { get; set; }
    }

    [Table("UNIDADECOMERCIALIZACAO")]
    public class UNIDADECOMERCIALIZACAO
    {
        [Key]
        public short CODIGO { get; set; }
        public string SIGLA { get; set; }
    }

    [Table("OPERADORACARTAO")]
    public class OPERADORACARTAO
    {
        [Key]
        public short CODIGO { get; set; }
        public string NOME { get; set; }
    }

    [Table("FORMASPAGAMENTO")]
    public class FORMASPAGAMENTO
    {
        [Key]
        public int CODIGO { get; set; }
        public string DESCRICAO { get; set; }
    }

    [Table("PAGAMENTOS")]
    public class PAGAMENTOS
    {
        [Key]
        public int CODIGO { get; set; }
        public int? CODIGOPEDIDO { get; set; }
        /// <summary>
        /// Matches FORMASPAGAMENTO.CODIGO; the FormasPagamento enum holds the same codes as short
        /// values, for example 18 for Pix.
        /// </summary>
        public int? CODIGOFORMAPAGAMENTO { get; set; }
        public decimal? VALOR { get; set; }
        /// <summary>
        /// Despite its name this holds a code, a short matching OPERADORACARTAO.CODIGO, not a
        /// navigation property.
        /// </summary>
        public short? OPERADORACARTAO { get; set; }
        public string NUMEROAUTORIZACAOCARTAO { get; set; }
    }

    [Table("CONTATOS")]
    public class CONTATOS
    {
        [Key]
        public int CODIGO { get; set; }
        public string NOME { get; set; }
        public string FONEPRINCIPAL { get; set; }
        public string FONECELULAR { get; set; }
    }

    [Table("CLIENTEINTEGRACAO")]
    public class CLIENTEINTEGRACAO
    {
        [Key]
        public int CODIGO { get; set; }
        /// <summary>
        /// Refers to CONTATOS.CODIGO; CODIGOINTEGRACAO and ORIGEM are text, so a search must
        /// compare both strings.
        /// </summary>
        public int CODIGOCONTATO { get; set; }
        public string CODIGOINTEGRACAO { get; set; }
        public string ORIGEM { get; set; }
        public DateTime? DATADELETE { get; set; }
    }

    [Table("WIZARD")]
    public class WIZARD
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPRODUTODETALHE { get; set; }
    }

    [Table("WIZARDPERGUNTAS")]
    public class WIZARDPERGUNTAS
    {
        [Key]
        public int CODIGO { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new question can take WIZARD rows without a null check.
        /// </summary>
        public virtual ICollection<WIZARD> WIZARD { get; set; } = new List<WIZARD>();
    }

    [Table("WIZARDOPCOES")]
    public class WIZARDOPCOES
    {
        [Key]
        public int CODIGO { get; set; }
        public string OBSERVACAOCUPOM { get; set; }
        public virtual WIZARDPERGUNTAS WIZARDPERGUNTAS { get; set; }
    }
}
