using CALVONO.Common;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Product queries that span several products at once.
    /// </summary>
    public interface IProdutoHubService
    {
        ListResponse<ProdutoDetalheVendaViewModel> ListarComplementosCompartilhadosPorProdutosDetalheVenda(int[] codProdutoDetalheLista, PlataformaVendaProdutos plataforma);
    }
}
