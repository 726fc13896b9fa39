/*
 * Declares payment operations: creating a PagamentoDto with Novo, selecting, saving, and deleting
 * either by payment code or by order code with the same ExclusaoPagamentoParam. It also lists,
 * validates, sums and transfers an order's payments and checks the order's cash register.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface IPagamentoService
    {
        SingleResponse<PagamentoDto> Novo();
        SingleResponse<PagamentoDto> Selecionar(int codPagamento);
        SingleResponse<PagamentoDto> Salvar(PagamentoDto dto);

        IExecutionResponse Excluir(int codPagamento, ExclusaoPagamentoParam param);
        IExecutionResponse ExcluirPedido(int codPedido, ExclusaoPagamentoParam param);

        /// <summary>
        /// When apenasAtivos is true, the listing is limited to active payments.
        /// SelecionarCodigosPedido takes the same flag but returns only the payment codes.
        /// </summary>
        ListResponse<PagamentoDto> ListarPedido(int codPedido, bool apenasAtivos);
        IExecutionResponse ValidarPagamentos(int codPedido);

        SingleResponse<decimal> SomarPagamentoPedido(int codPedido);
        ListResponse<int> SelecionarCodigosPedido(int codPedido, bool apenasAtivos);

        IExecutionResponse TransferirPedido(int codPedidoOrigem, int codPedidoDestino);

        ListResponse<PedidoPagamentoVisaoModel> SelecionarListaResumo(int codPedido);
        ListResponse<PagamentoVisaoModel> SelecionarVisao(int codPedido);

        SingleResponse<bool> VerificarCaixaAbertoPedido(int codPedido);
        SingleResponse<CaixaPedidoModel> SelecionarUltimoCaixaPedido(int codPedido);
    }
}
