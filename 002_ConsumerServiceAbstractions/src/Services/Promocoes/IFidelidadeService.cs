/*
 * Contract for loyalty operations keyed by order, item or customer, returning execution or
 * single-value responses.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;

namespace Consumer.ServiceAbstractions.Services.Promocoes
{
    /// <summary>
    /// Loyalty (cashback) movements of an order.
    /// </summary>
    public interface IFidelidadeService
    {
        /// <summary>
        /// Two reversal entry points, one for a whole cancelled order and one for a single
        /// cancelled item; both take EstornoExtratoParam.
        /// </summary>
        IExecutionResponse EstornarResgatePedidoCancelado(int codPedido, EstornoExtratoParam param);
        IExecutionResponse EstornarResgateItemCancelado(int codPedidoItem, EstornoExtratoParam param);
        SingleResponse<bool> PontuarFidelidade(int codPedido);
        /// <summary>
        /// Takes the campaign contact codes to draw on and returns a decimal.
        /// </summary>
        SingleResponse<decimal> UtilizarCashback(int codPedido, System.Collections.Generic.List<int> codigosCampanhaContato);
        SingleResponse<decimal> EstornarCashback(int codPedido, EstornoExtratoParam param);
        /// <summary>
        /// Balance is looked up per customer, while usage is looked up per order.
        /// </summary>
        SingleResponse<decimal> RetornarSaldoCashback(int codCliente);
        SingleResponse<decimal> RetornarUsoCashbackPedido(int codPedido);
        /// <summary>
        /// Per customer, returning a boolean.
        /// </summary>
        SingleResponse<bool> VerificarPontosParaResgate(int codCliente);
        SingleResponse<RetornoTransacaoFidelidade> RetornarTransacao(int codPedido);
    }
}
