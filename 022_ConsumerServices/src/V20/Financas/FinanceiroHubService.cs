/*
 * Both methods forward an order's payment query to a payment service and wrap it in the same unit
 * lifetime. Each call builds unit options from the hub's Logger and DbSettings and creates the
 * payment service from them through Factory. It returns that service's response unchanged. An
 * exception is logged and returned as a failed response of the same type, and the unit is
 * disconnected in every outcome.
 */
using System;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// Hub of the financial queries: each call opens its own unit, asks the payment service and
    /// disconnects.
    /// </summary>
    public class FinanceiroHubService : HubService, IFinanceiroHubService
    {
        public ListResponse<PedidoPagamentoVisaoModel> SelecionarListaResumo(int codPedido)
        {
            // The variable is declared null outside the try so that the finally can see it; if
            // UnitUtils.Create throws, it stays null and the ?. skips Disconnect.
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                return Factory.CriarPagamentoService(unitOptions).SelecionarListaResumo(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PedidoPagamentoVisaoModel>(ex);
            }
            finally
            {
                // The finally runs after the return expression has been evaluated, so the service
                // call has already produced its response when the unit is disconnected.
                unitOptions?.Disconnect();
            }
        }

        public ListResponse<PagamentoVisaoModel> SelecionarVisao(int codPedido)
        {
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                return Factory.CriarPagamentoService(unitOptions).SelecionarVisao(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PagamentoVisaoModel>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }
    }
}
