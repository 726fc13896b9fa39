/*
 * Finds closed orders whose stored integration JSON may be dropped, and removes that JSON
 * according to each order's origin. SelecionarPedidosRemoverJson returns PedidoJsonInfo items, the
 * same type LimparJson takes. Both methods turn exceptions into error responses instead of
 * throwing.
 */
using Consumer.Common.Filters;
using System;
using System.Collections.Generic;
using Consumer.Abstractions.Data.Filters;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Data.Command.Patterns.V2.Repositories;
using Consumer.Services.Infra.Filters.Pedidos;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService
    {
        public ListResponse<PedidoJsonInfo> SelecionarPedidosRemoverJson(PesquisaPedidoJsonParam param)
        {
            try
            {
                IList<IFilterItem> filters = new List<IFilterItem>();

                // This is the only filter: orders closed on or before FechadoAte. Take caps how
                // many come back.
                filters.AddFilter(PedidoColunas.FechadoEm, FilterOperators.LessThanOrEqual, param.FechadoAte);

                var select = new CmdSelectParam { Filters = filters, Take = param.Take };
                var response = new ListResponse<PedidoJsonInfo>(Options.CmdUnit.VendaCmd.SelecionarPedidosRemoverJson(select));
                return response;
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                // A ResponseException already carries a response, which is logged and converted to
                // the list type. Any other exception is wrapped in a new failed list.
                return e.Response.ToListResponse<PedidoJsonInfo>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<PedidoJsonInfo>(e);
            }
        }

        /// <summary>
        /// Removal is one command per order, keyed by pedido.Codigo, and nothing is read back to
        /// confirm it.
        /// </summary>
        public IExecutionResponse LimparJson(PedidoJsonInfo pedido)
        {
            try
            {
                // Each origin has its own removal command. An origin not listed here removes
                // nothing and still returns a successful response.
                switch (pedido.OrigemEnum)
                {
                    case CALVONO.Common.PedidoOrigens.IFood:
                        Options.CmdUnit.VendaCmd.RemoverJsonPedidoIFood(pedido.Codigo);
                        break;
                    case CALVONO.Common.PedidoOrigens.MeldaNia:
                    // Totem orders keep their data in the same place as MeldaNia orders, so both
                    // take the same removal.
                    case CALVONO.Common.PedidoOrigens.Totem:
                        Options.CmdUnit.VendaCmd.RemoverJsonPedidoMeldaNia(pedido.Codigo);
                        break;
                    case CALVONO.Common.PedidoOrigens.OrderIntegration:
                        Options.CmdUnit.VendaCmd.RemoverJsonPedidoOrderIntegration(pedido.Codigo);
                        break;
                }

                return new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                return e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }
    }
}
