/*
 * Declares supplier operations: listing, selecting, inserting and deleting by int code. Alterar
 * takes the whole FornecedorDto instead of a separate code, and the account history is limited by
 * quantidade.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.FornecedoresModels;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface IFornecedorService
    {
        ListResponse<FornecedorListagemItem> Listar();
        SingleResponse<FornecedorDto> Selecionar(int codigo);
        SingleResponse<int> Inserir(FornecedorDto dto);
        IExecutionResponse Alterar(FornecedorDto dto);
        IExecutionResponse Excluir(int codigo);
        ListResponse<HistoricoContaFornecedorItem> ListarHistoricoContas(int codFornecedor, int quantidade);
    }
}
