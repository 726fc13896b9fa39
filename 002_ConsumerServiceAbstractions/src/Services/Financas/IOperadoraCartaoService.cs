/*
 * Declares card-operator operations: a key-value listing filtered by payment method, and insert,
 * update and delete by int code. BuscarPorNome takes codigoIgnorar alongside the name.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.OperadoraCartaoModels;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface IOperadoraCartaoService
    {
        ListResponse<System.Collections.Generic.KeyValuePair<int, string>> ListarSelecao(int codFormaPagto);
        SingleResponse<OperadoraCartaoDto> Selecionar(int codigo);
        SingleResponse<int> Inserir(string nome, int codigoFiscal);
        IExecutionResponse Alterar(int codigo, string nome, int codigoFiscal);
        IExecutionResponse Excluir(int codigo);

        SingleResponse<OperadoraCartaoDto> BuscarPorNome(string nome, int codigoIgnorar);
    }
}
