/*
 * Three Registrar methods queue an insert, a change or a deletion, each taking the RegistroBase
 * type that carries the matching object states. The other methods act on queued rows by code, and
 * every call reports its outcome through a response object.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;

namespace Consumer.ServiceAbstractions.Services.Geral
{
    /// <summary>
    /// Queue of catalog changes to publish online (FILASINCRONIZACAO).
    /// </summary>
    public interface IFilaSincronizacaoService
    {
        IExecutionResponse RegistrarInclusao<T>(int codigoOrigem, RegistroInclusao<T> registro);
        IExecutionResponse RegistrarAlteracao<T>(int codigoOrigem, RegistroAlteracao<T> registro);
        IExecutionResponse RegistrarExclusao(int codigoOrigem, RegistroBase registro);
        IExecutionResponse Excluir(int codigo, string origem);
        IExecutionResponse IncrementarRetirada(int codigo);
        /// <summary>
        /// codigoAtual is nullable; the MensagemInfo here resolves to the synchronization queue
        /// model, not to the message queue one.
        /// </summary>
        SingleResponse<MensagemInfo> SelecionarProximo(int? codigoAtual);
        SingleResponse<bool?> VerificarExistente(int codigo, string tabela, string operacao);
    }
}
