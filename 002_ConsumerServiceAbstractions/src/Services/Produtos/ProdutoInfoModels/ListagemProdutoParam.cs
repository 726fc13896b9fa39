/*
 * Product listing filter holding an optional category code.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class ListagemProdutoParam
    {
        public int? CodigoCategoria { get; set; }
    }
}
