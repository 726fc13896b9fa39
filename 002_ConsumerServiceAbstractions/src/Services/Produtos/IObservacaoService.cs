using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos.ObservacaoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Order notes (OBSERVACOES) and the product tags they are linked to.
    /// </summary>
    public interface IObservacaoService
    {
        ListResponse<EtiquetaListagemItem> ListarEtiquetas();
        SingleResponse<ObservacaoDto> Selecionar(int codigo);
        SingleResponse<ObservacaoDto> BuscarPorDescricao(string descricao);
        SingleResponse<int> Inserir(string descricao, int[] codigosEtiqueta);
        IExecutionResponse Alterar(int codigo, string descricao, int[] codigosEtiqueta);
    }
}
