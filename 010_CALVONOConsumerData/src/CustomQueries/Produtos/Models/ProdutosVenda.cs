/*
 * Holds one sales row of product data, costs, sold quantity and profit figures, with
 * MargemLucroBruta as its only computed member.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Produtos.Models
{
    public class ProdutosVenda
    {
        public int Codigo { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string CodigoPersonalizado { get; set; }
        public string Nome { get; set; }
        public string UnidadeComercializacao { get; set; }
        public decimal? EstoqueAtual { get; set; }
        public decimal? EstoqueMinimo { get; set; }
        public decimal? PrecoVenda { get; set; }
        public decimal? PrecoCusto { get; set; }
        public string DescricaoCategoria { get; set; }
        public string EstoqueControlado { get; set; }
        public decimal? CustoEstoque { get; set; }
        public decimal? CustoMedio { get; set; }
        public decimal? CustoTotal { get; set; }


        public decimal? QuantidadeVendida { get; set; }
        public decimal? LucroBruto { get; set; }
        public decimal? LucroLiquido { get; set; }

        /// <summary>
        /// The margin is taken over the sale price: a sale of 20 and a cost of 15 give (20 - 15) /
        /// 20 * 100 = 25, and a null cost counts as 0, giving 100. A null or non-positive sale
        /// price returns 0, which also avoids dividing by zero.
        /// </summary>
        public decimal MargemLucroBruta => this.PrecoVenda > 0 ? ((this.PrecoVenda ?? 0) - (this.PrecoCusto ?? 0)) / (this.PrecoVenda ?? 1) * 100 : 0;
        public int Ordem { get; set; }

        public int? TempoMedioEntrega { get; set; }
        public int? TempoMedioProducao { get; set; }

        public string ItemPorKgDescricao { get; set; }
        public string ItemPorKg { get; set; }
    }
}
