/*
 * Contract for product registry queries: product details listed by product type, and the list of
 * Gorjeta detail codes.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Product registry.
    /// </summary>
    public interface IProdutoService
    {
        ListResponse<ProdutoDetalheSelectViewModel> ListarPorTipoProduto(PesquisaListaTipoProdutoParam param);

        ListResponse<int> RetornarCodigoDetalheGorjeta();
    }
}
