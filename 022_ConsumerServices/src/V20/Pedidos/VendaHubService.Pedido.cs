/*
 * Serves order reads and simple order edits. Each call opens a database unit, builds the order
 * service from Factory over that unit, delegates to it and closes the unit in finally. Nothing
 * carries over between calls except Logger, DbSettings and Factory. Exceptions are logged and
 * returned inside the response type instead of propagating. Only VincularColaborador wraps its
 * work in a transaction, and only SelecionarVisao adds to the service result and records its own
 * run time.
 */
using Consumer.CommonObjects.Responses;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using DeliveryIntegration.Domain.Entities;
using CALVONO.Common;
using System;
using System.Diagnostics;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {

        #region Pedido

        public SingleResponse<PedidoDto> Selecionar(int codPedido)
        {
            // Starts null so the finally block can skip Disconnect when UnitUtils.Create itself
            // throws.
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(unitOptions);

                var response = pedidoService.Selecionar(codPedido);
                // A failed service response is turned into an exception here, so it reaches the
                // catch block and comes back as an error response rather than as a response with a
                // null Model.
                response.ThrowWhenFalse();

                return new SingleResponse<PedidoDto>(response.Model);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoDto>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        public SingleResponse<PedidoMobileModel> SelecionarNumeroAberto(int numero)
        {
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var pedidoService = Factory.CriarPedidoService(unitOptions);

                // The service response is returned as is, success or failure; only thrown
                // exceptions are wrapped below.
                return pedidoService.SelecionarNumeroAberto(numero);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PedidoMobileModel>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        public SingleResponse<PedidoVisaoModel> SelecionarVisao(int codPedido)
        {
            SingleResponse<PedidoVisaoModel> result;
            IUnitOptions unitOptions = null;
            // Timing starts before the unit is opened and stops after Disconnect, so the
            // registered time covers connection, query, delivery lookup and failed runs alike.
            Stopwatch sW = Stopwatch.StartNew();
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(unitOptions);

                var response = pedidoService.SelecionarVisao(codPedido);
                response.ThrowWhenFalse();
                var pedidoVisao = response.Model;


                // Only orders whose origin is DeliveryHub get integration data; for other origins
                // the service model is returned unchanged.
                if (pedidoVisao.OrigemEnum == PedidoOrigens.DeliveryHub)
                {
                    var respDelivery = this.GetServiceCreator().CriarDeliveryHubDataService().BuscarOrderIntegrationPorPedido(codPedido);
                    // A failed delivery lookup is only logged and does not fail the call, so the
                    // order view is still returned.
                    if (!respDelivery.Success)
                        Logger?.WriteResponse(respDelivery);

                    // When no integration record comes back, Integracao keeps whatever the service
                    // set.
                    if (respDelivery.Model != null)
                    {
                        pedidoVisao.Integracao = MapperIntegracao.MapPedidoIntegracao(respDelivery.Model);
                    }
                }

                result = new SingleResponse<PedidoVisaoModel>(pedidoVisao);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new SingleResponse<PedidoVisaoModel>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            sW.Stop();
            // Runs after the try/finally, so every call is registered whether it succeeded or
            // failed.
            Execution.Register(this, sW.Elapsed);
            return result;
        }

        public ListResponse<PedidoDto> Pesquisar(PesquisaPedidoParam param)
        {
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(unitOptions);

                return pedidoService.Pesquisar(param);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PedidoDto>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        public ListResponse<PedidoListDto> PesquisarAtivos(PesquisaAtivosMesasBalcaoParam param)
        {
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var pedidoService = Factory.CriarPedidoService(unitOptions);

                return pedidoService.PesquisarAtivos(param);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PedidoListDto>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        public ListResponse<PedidoDeliveryInfo> PesquisarPedidoDelivery(PesquisaPedidoParam param)
        {
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(unitOptions);

                // Same search parameter as Pesquisar, but delegated to the service's
                // PesquisarDeliveryInfo and returned without wrapping service failures.
                return pedidoService.PesquisarDeliveryInfo(param);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PedidoDeliveryInfo>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        public ListResponse<HistoricoPedidoModel> ListarHistoricoPedidos(int codCliente, int qtdExibir)
        {
            IUnitOptions unitOptions = null;

            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);

                var pedidoService = Factory.CriarPedidoService(unitOptions);

                // History is always limited to finished orders, and qtdExibir goes straight into
                // QuantidadeSelecao with no check, so zero or negative values reach the service
                // unchanged.
                var param = new ListagemHistoricoParam
                {
                    ApenasFinalizados = true,
                    QuantidadeSelecao = qtdExibir
                };
                return pedidoService.ListarHistorico(codCliente, param);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<HistoricoPedidoModel>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        public IExecutionResponse VincularColaborador(int codPedido, AtualizacaoColaboradorParam param)
        {
            // Read in finally to choose between commit and rollback, so it stays null when an
            // exception is thrown before the service returns.
            IExecutionResponse response = null;
            string transactionId = null;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(unitOptions);

                // The transaction starts only after the service is built; if StartTransaction
                // throws, transactionId stays null and finally neither commits nor rolls back.
                transactionId = unitOptions.Unit.StartTransaction();
                response = pedidoService.AlterarColaborador(codPedido, param);

                return response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
            finally
            {
                // Commits only when the service reported Success true; a failed response, or a
                // null one after an exception, rolls back the collaborator change.
                if (transactionId != null)
                {
                    if (response != null && response.Success == true)
                        unitOptions.Unit.CommitTransaction(transactionId);
                    else
                        unitOptions.Unit.RollbackTransaction(transactionId);
                }
                unitOptions?.Disconnect();
            }
        }

        public IExecutionResponse AtualizarObservacao(int codPedido, string observacao)
        {
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(unitOptions);

                // Unlike VincularColaborador, no transaction is started here; the service result
                // is returned as is.
                return pedidoService.AlterarObservacao(codPedido, observacao);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
        }

        #endregion
    }
}
