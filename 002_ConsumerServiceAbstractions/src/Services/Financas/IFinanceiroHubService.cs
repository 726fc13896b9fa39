/*
 * Combines the hub, logging and disposal contracts with two payment views of an order; both
 * signatures match methods on IPagamentoService.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface IFinanceiroHubService : IHubService, ILoggable, System.IDisposable
    {
        ListResponse<PedidoPagamentoVisaoModel> SelecionarListaResumo(int codPedido);
        ListResponse<PagamentoVisaoModel> SelecionarVisao(int codPedido);
    }
}
