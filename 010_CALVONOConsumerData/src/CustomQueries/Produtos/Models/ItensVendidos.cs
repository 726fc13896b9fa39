/*
 * Carries one flat record with no methods or logic of its own, whose public properties group
 * values by name suffix (ITEMPEDIDO, PRODUTO, PEDIDO and NF) plus a few timing and origin fields.
 * Every property is an independent auto-property, so nothing keeps them consistent with each
 * other; for example, a total is never checked against its unit value times quantity. Nullable
 * types mark values that can be absent. When a row never sets them, the non-nullable decimals and
 * ints read as zero and strings read as null.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Produtos.Models
{
    public class ItensVendidos
    {
        public DateTime? DATAHORAINSERTITEMPEDIDO { get; set; }
        public DateTime? DATAHORAENTREGUE { get; set; }
        public DateTime? DATAHORAPRODUZIDO { get; set; }
        public decimal? PRECOCUSTOUNITARIOITEMPEDIDO { get; set; }
        /// <summary>
        /// Unlike the nullable unit cost above it, the total cost is a non-nullable decimal, so a
        /// missing source value cannot be told apart from a real zero.
        /// </summary>
        public decimal PRECOCUSTOTOTALITEMPEDIDO { get; set; }
        public decimal? QUANTIDADEITEMPEDIDO { get; set; }
        public decimal VALORUNITARIOITEMPEDIDO { get; set; }
        public decimal VALORTOTALITEMPEDIDO { get; set; }
        public string NOMEATENDENTEITEMPEDIDO { get; set; }
        public string DESCRICAOTIPOITEM { get; set; }
        public int CODIGOPRODUTO { get; set; }
        public string CODIGOPERSONALIZADOPRODUTO { get; set; }
        public string NOMEPRODUTO { get; set; }
        public string TIPOPRODUTO { get; set; }
        public string CATEGORIAPRODUTO { get; set; }
        public string UNIDADECOMERCIALIZACAO { get; set; }
        public decimal? PRECOCUSTOATUALPRODUTO { get; set; }
        public decimal PRECOVENDAATUALPRODUTO { get; set; }
        public string ESTOQUECONTROLADO { get; set; }
        public decimal? ESTOQUEMINIMO { get; set; }
        public decimal? ESTOQUEATUAL { get; set; }
        /// <summary>
        /// CODIGOPEDIDO and CODIGOPRODUTO are the only non-nullable integer codes here;
        /// NUMEROMESACOMANDA, CODIGONF, NUMERONF and SERIENF are int? and may be null.
        /// </summary>
        public int CODIGOPEDIDO { get; set; }
        public int? NUMEROMESACOMANDA { get; set; }
        public DateTime? DATAABERTURAPEDIDO { get; set; }
        public DateTime? DATAFECHAMENTOPEDIDO { get; set; }
        public string NOMEUSUARIOPEDIDO { get; set; }
        public string NOMECLIENTEPEDIDO { get; set; }
        public string TIPOPEDIDO { get; set; }
        public string STATUSPEDIDO { get; set; }
        public string DETALHES { get; set; }

        public decimal? PERCENTUALREDUCAOBCICMSPRODUTO { get; set; }
        public decimal? ALIQUOTACOFINSPRODUTO { get; set; }
        public decimal? ALIQUOTAPISPRODUTO { get; set; }
        public decimal? ALIQUOTATRANSPARENCIAPRODUTO { get; set; }
        public string CESTPRODUTO { get; set; }
        public string CFOPPRODUTO { get; set; }
        public int? CODIGONF { get; set; }
        public string NUMERODOCUMENTONF { get; set; }
        public DateTime? DATAHORAEMISSAONF { get; set; }
        public int? MODALIDADEBCICMSPRODUTO { get; set; }
        public string NCMPRODUTO { get; set; }
        public int? NUMERONF { get; set; }
        public int? SERIENF { get; set; }
        public string SITUACAONF { get; set; }
        public string SITUACAOTRIBUTARIAPRODUTO { get; set; }
        public string SITUACAOTRIBUTARIACOFINSPRODUTO { get; set; }
        public string SITUACAOTRIBUTARIAPISPRODUTO { get; set; }
        public string TIPOALIQUOTACOFINSPRODUTO { get; set; }
        public string TIPOALIQUOTAPISPRODUTO { get; set; }
        /// <summary>
        /// Both timing values are whole ints; no property here derives them from the DATAHORA
        /// timestamps, so they hold whatever the source supplies.
        /// </summary>
        public int? TEMPOENTREGAMINUTOS { get; set; }
        public int? TEMPOPRODUCAOMINUTOS { get; set; }
        public string PRODUZIDOPOR { get; set; }
        public string ENTREGUEPOR { get; set; }
        public string PEDIDOORIGEM { get; set; }
        public DateTime? ENTREGAPREVISTAEM { get; set; }


    }
}
