/*
 * Declares create, read, update and delete of client origin records, each identified by an int
 * code and written with only a description.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Credenciais.ClienteOrigemModels;

namespace Consumer.ServiceAbstractions.Services.Credenciais
{
    public interface IClienteOrigemService
    {
        ListResponse<ClienteOrigemModel> Listar();
        SingleResponse<ClienteOrigemModel> Selecionar(int codigo);
        SingleResponse<int> Inserir(string descricao);
        IExecutionResponse Alterar(int codigo, string descricao);
        IExecutionResponse Excluir(int codigo);
    }
}
