/*
 * Declares current-account operations in two groups. One group posts, reverses and sums the
 * entries of an order by its code. The other works on single entries keyed by codContaCorrente:
 * selecting, posting a Fiado payment that returns a LancamentoFiadoResultado, loading reversal
 * info, reversing, listing clients with accounts, and listing statements.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface IContaCorrenteService
    {
        IExecutionResponse LancarPedido(int codPedido, LancamentoParam param);
        IExecutionResponse EstornarPedido(int codPedido, OrigemBaseParam param);
        SingleResponse<decimal> SomarLancamentoPedido(int codPedido);

        SingleResponse<LancamentoFiadoDto> SelecionarLancamento(int codContaCorrente);
        SingleResponse<LancamentoFiadoResultado> LancarPagamentoFiado(LancamentoFiadoParam param);
        SingleResponse<EstornoFiadoInfo> SelecionarParaEstorno(int codContaCorrente);
        IExecutionResponse Estornar(int codContaCorrente, EstornoParam param);
        ListResponse<ClienteFiadoItem> ListarClientesComContaCorrente();
        ListResponse<ContaCorrenteExtratoItem> ListarExtrato(ExtratoParam param);
    }
}
