/*
 * Pairs a code and a description with an integer count, without any logic.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Produtos.Models
{
    public class ProdtuosVendidosPorCategoriaQtd
    {
        public int Codigo { get; set; }
        public string DescricaoCategoriaOuProduto { get; set; }
        public int Qtd { get; set; }
    }
}
