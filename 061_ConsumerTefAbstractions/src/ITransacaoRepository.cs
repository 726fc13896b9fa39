/*
 * Keeps TefTransacao rows: finds one by capture point and authorization code, lists by capture
 * point, inserts one returning a long, links two ids as original and cancellation, and updates
 * from a TefAtualizacaoTransacao.
 */
using Consumer.CommonObjects.Responses;

namespace Consumer.TefAbstractions
{
    /// <summary>
    /// Repositório onde a integração TEF grava e consulta suas transações.
    /// </summary>
    public interface ITransacaoRepository
    {
        SingleResponse<TefTransacao> Selecionar(string pontoCaptura, string codigoAutorizacao);

        ListResponse<TefTransacao> ListarPendentes(string pontoCaptura);

        SingleResponse<long> Inserir(TefTransacao model);

        IExecutionResponse RegistrarCancelamento(long codigoTransacaoOriginal, long codigoTransacaoCancelamento);

        IExecutionResponse Atualizar(string pontoCaptura, TefAtualizacaoTransacao atualizacao);
    }
}
