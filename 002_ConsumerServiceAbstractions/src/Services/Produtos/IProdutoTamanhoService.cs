/*
 * Contract for size maintenance. Salvar answers a nullable code, the selections return
 * ProdutoTamanhoModel, and the products linked to a size can be counted or listed. SizeSyncInfo is
 * built either from a size code or from a sync queue message.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoTamanhoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Sizes (PRODUTOTAMANHO) of the customizable products.
    /// </summary>
    public interface IProdutoTamanhoService
    {
        SingleResponse<int?> Salvar(ProdutoTamanhoDto dto);
        IExecutionResponse Excluir(int codigo);
        /// <summary>
        /// Filters by customizable product code, not by a type value.
        /// </summary>
        ListResponse<ProdutoTamanhoModel> ListarPorTipo(int codigoProdutoPersonalizado);
        SingleResponse<ProdutoTamanhoModel> Selecionar(int codigo);
        SingleResponse<int> ContarProdutosVinculados(int codigo);
        ListResponse<ProdutoVinculadoTamanhoModel> ListarProdutosVinculados(int codigoTamanho);
        /// <summary>
        /// Two overloads: one keys on the size code, the other on a MensagemInfo from the sync
        /// queue.
        /// </summary>
        SingleResponse<SizeSyncInfo> ObterSizeSync(int codProdutoTamanho);
        SingleResponse<SizeSyncInfo> ObterSizeSync(MensagemInfo mensagem);
    }
}
