/*
 * Holds one stock row of codes, names, quantities, prices and a stock cost, with every numeric
 * field nullable except the two codes. CustoEstoque, DiferencaPercentualEstoqueMin and
 * EstoqueStatus are stored as given; nothing here computes them.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Produtos.Models
{
    public class ProdutosEstoque
    {
        public int Codigo { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string CodigoPersonalizado { get; set; }
        public string Nome { get; set; }
        public string DescricaoCategoria { get; set; }
        public string DescricaoTipoProduto { get; set; }
        public string UnidadeComercializacao { get; set; }
        public decimal? EstoqueMinimo { get; set; }
        public decimal? EstoqueAtual { get; set; }
        public decimal? PrecoCusto { get; set; }
        public decimal? PrecoVenda { get; set; }
        public decimal? CustoEstoque { get; set; }
        public decimal? DiferencaPercentualEstoqueMin { get; set; }
        public string EstoqueStatus { get; set; }
    }
}
