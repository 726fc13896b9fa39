/*
 * Contract for customizable products: list those with an active size, optionally restricted to
 * customizable ones only, or select one by its product code.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoPersonalizadoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Customizable products (sizes and flavours).
    /// </summary>
    public interface IProdutoPersonalizadoService
    {
        ListResponse<ProdutoPersonalizadoInfo> ListarComTamanhoAtivo(bool somentePersonalizavel);

        SingleResponse<ProdutoPersonalizadoInfo> SelecionarPorProduto(int codProduto);
    }
}
