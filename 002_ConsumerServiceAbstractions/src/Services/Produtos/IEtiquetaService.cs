/*
 * Contract for category maintenance. Salvar takes an EtiquetaDto and answers a nullable code.
 * Selecionar, Pesquisar and ListarTodos return EtiquetaModel, and ObterCategorySync builds a
 * CategorySyncInfo from a sync queue message.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.ServiceAbstractions.Services.Produtos.EtiquetaModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Categories (ETIQUETAS) of the products.
    /// </summary>
    public interface IEtiquetaService
    {
        SingleResponse<int?> Salvar(EtiquetaDto dto);
        IExecutionResponse Excluir(int codigo);
        SingleResponse<EtiquetaModel> Selecionar(int codigo);
        ListResponse<EtiquetaModel> Pesquisar(PesquisarParam param);
        SingleResponse<bool> VerificarProdutoAtivo(int codigo);
        /// <summary>
        /// Takes a short, the same width as EtiquetaModel.Ordem.
        /// </summary>
        IExecutionResponse AlterarOrdem(int codigo, short ordem);
        ListResponse<EtiquetaModel> ListarTodos(string tipo);
        SingleResponse<CategorySyncInfo> ObterCategorySync(MensagemInfo mensagem);
    }
}
