/*
 * Runs the service's two order searches. PesquisarDeliveryInfo turns a PesquisaPedidoParam into a
 * list of filters plus a sort on Codigo and runs it through VendaCmd. It then hands the rows to
 * CompletarFormasPagamentoIntegracao, so Totem and OrderIntegration orders get their payment text
 * before the list is returned. PesquisarHistorico leaves query building and row mapping to
 * PedidoHistoricoGenerator. Both methods return a failed ListResponse instead of throwing.
 */
using Consumer.Common.Filters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Consumer.Abstractions.Data.Filters;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.Services.Infra.Filters.Pedidos;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.Command.Patterns.V2.Repositories;
using Consumer.Services.Infra.Commands;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Pedidos
{
    public partial class PedidoService
    {
        public ListResponse<PedidoDeliveryInfo> PesquisarDeliveryInfo(PesquisaPedidoParam param)
        {
            try
            {
                List<IFilterItem> filters = new List<IFilterItem>();


                //***************************
                // Filter básicos de validação
                //***************************
                if (param.Tipo.HasValue)
                {
                    // Tipo is compared with Numero through its integer value. Delivery matches
                    // every Numero at or above that value, and any other type matches only an
                    // equal one.
                    var tipo = (int)param.Tipo.Value;
                    if (param.Tipo == CALVONO.Common.PedidosTipo.Delivery)
                        filters.AddFilter(PedidoColunas.Numero, FilterOperators.GreaterThanOrEqual, tipo);
                    else
                        filters.AddFilter(PedidoColunas.Numero, FilterOperators.Equal, tipo);
                }

                // Periodo and AberturaPartirDe both filter AbertoEm, and when both are given, both
                // filters are added.
                if (param.Periodo != null)
                    filters.AddFilter(PedidoColunas.AbertoEm, param.Periodo);

                // Each situation adds only null or not-null checks on FechadoEm and ExcluidoEm. A
                // value not listed here adds no filter.
                switch (param.Situacao)
                {
                    case SituacoesPedidoParam.Aberto:
                        filters.AddFilter(PedidoColunas.ExcluidoEm, FilterOperators.IsDbNull);
                        break;

                    case SituacoesPedidoParam.Finalizado:
                        filters.AddFilter(PedidoColunas.FechadoEm, FilterOperators.IsDbNull);
                        filters.AddFilter(PedidoColunas.ExcluidoEm, FilterOperators.IsDbNull);
                        break;

                    case SituacoesPedidoParam.Cancelado:
                        filters.AddFilter(PedidoColunas.FechadoEm, FilterOperators.IsNotDbNull);
                        break;

                    case SituacoesPedidoParam.Excluido:
                        filters.AddFilter(PedidoColunas.ExcluidoEm, FilterOperators.IsNotDbNull);
                        break;
                }

                if (param.AberturaPartirDe.HasValue)
                    filters.AddFilter(PedidoColunas.AbertoEm, FilterOperators.GreaterThanOrEqual, param.AberturaPartirDe.Value);

                if (param.FechamentoPartirDe.HasValue)
                    filters.AddFilter(PedidoColunas.FechadoEm, FilterOperators.GreaterThanOrEqual, param.FechamentoPartirDe.Value);

                // Caller filters go after the built-in ones and are added unchanged. A null or
                // empty Filtros list is skipped.
                if (param.Filtros?.Count > 0)
                    filters.AddRange(param.Filtros);


                //***************************
                // Aplica filtros no comando
                //***************************
                var select = new CmdSelectParam { Filters = filters, Take = param.Take };

                // Results are always ordered by Codigo, in the direction that param.OrderCodigo
                // gives.
                var orderCodigo = new CmdSortOption(PedidoColunas.Codigo, param.OrderCodigo);
                select.Orders.Add(orderCodigo);

                var pedidos = Options.CmdUnit.VendaCmd
                    .SelecionarPedidoDelivery(select)
                    .ToList();

                // The rows are changed in place, which is why the query result is made into a list
                // first. Failures inside are logged there and do not fail the search.
                CompletarFormasPagamentoIntegracao(pedidos);

                return new ListResponse<PedidoDeliveryInfo>(pedidos);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<PedidoDeliveryInfo>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<PedidoDeliveryInfo>(e);
            }
        }

        public ListResponse<PedidoHistoricoInfo> PesquisarHistorico(PesquisaPedidoHistoricoParam param)
        {
            try
            {
                var query = new PedidoHistoricoGenerator();

                // The same generator instance builds the command and also supplies the row mapper
                // passed to GetData.
                var sql = query.CreateCommand(param);
                var historico = Options.CmdUnit.DbCmd.GetData(sql, query.Map);

                return new ListResponse<PedidoHistoricoInfo>(historico);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<PedidoHistoricoInfo>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<PedidoHistoricoInfo>(e);
            }
        }

    }
}
