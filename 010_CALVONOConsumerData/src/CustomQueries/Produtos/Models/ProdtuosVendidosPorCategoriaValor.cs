/*
 * Pairs a code and a description with a decimal amount, without any logic.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Produtos.Models
{
    public class ProdtuosVendidosPorCategoriaValor
    {
        public int Codigo { get; set; }
        public string DescricaoCategoriaOuProduto { get; set; }
        public decimal Valor { get; set; }
    }
}
