/*
 * Reads and changes the delivery side of an order. Each public method opens its own unit of work
 * with UnitUtils.Create and builds the domain services it needs from Factory on that same options
 * object. It disconnects in finally whether the call succeeded or not. The customer and status
 * writers start a transaction after the services exist, commit only when the final response
 * reports Success, and roll back otherwise. Failures come back to the caller as error responses
 * instead of exceptions. After the customer, address or status changes, the send queue or
 * notification messages are refreshed.
 */
using Consumer.Services.Extensoes;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using System;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.ServiceAbstractions.Services;
using Consumer.Resources.Services;
using Consumer.CommonObjects;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        /// <summary>
        /// Obtém informações de Delivery do Pedido
        /// </summary>
        /// <param name="codPedido">
        /// Código do Pedido
        /// <br/> Inteiro
        /// </param>
        /// <returns>SingleResponse[DeliveryInfoModel]</returns>
        public SingleResponse<DeliveryInfoModel> SelecionarDeliveryInfo(int codPedido)
        {
            // Left unassigned here because every path through try and catch assigns it before the
            // return.
            SingleResponse<DeliveryInfoModel> response;
            // Starts as null so the finally block can skip Disconnect when UnitUtils.Create itself
            // throws.
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options);
                // The origin's Model is compared further down to decide whether the provider and
                // marketplace fields are filled.
                var origem = service.SelecionarOrigemPedido(codPedido);                
                // The delivery row is looked up by the same order code as the order itself.
                var entityDelivery = options.Unit.Delivery.Find(codPedido); 

                // A missing delivery row is reported as a rule violation whose message is
                // formatted with codPedido. It is caught below and returned as a failed response.
                if (entityDelivery is null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codPedido)); 

                // The info, address and status parts are all mapped from the one entity already
                // loaded, so no further queries are made for them.
                var model = MapperDelivery.MapDeliveryInfo(entityDelivery);
                model.EnderecoDelivery = MapperDelivery.MapEnderecoDelivery(entityDelivery);
                model.StatusDelivery = MapperDelivery.MapStatusDelivery(entityDelivery);

                // Only DeliveryHub orders get ProvedorOrigem and IsMarketplace set here. For any
                // other origin those members keep whatever MapDeliveryInfo produced.
                if (origem.Model == PedidoOrigens.DeliveryHub)
                {
                    // The provider code is the numeric value of the origin enum, narrowed to
                    // short.
                    model.ProvedorOrigem = new ProvedorOrigemModel()
                    {
                        Codigo = (short)origem.Model
                    };

                    // pedido de marketplace da MeldaNia, detectado pelo SOURCE do PEDIDOUTM
                    var pedidoUtm = options.Unit.PedidoUtm.Find(codPedido);
                    // True only when a UTM row exists, its SOURCE is not null, and SOURCE contains
                    // the marker text in any casing. A missing row short-circuits through ?. to
                    // false without touching IndexOf.
                    model.IsMarketplace = pedidoUtm?.SOURCE != null
                        && pedidoUtm.SOURCE.IndexOf("MeldaNia-Marketplace", StringComparison.OrdinalIgnoreCase) >= 0;
                }

                response = new SingleResponse<DeliveryInfoModel>(model);
            }
            catch (ResponseException exResp)
            {
                // The exception already carries a response. It is logged and converted to the
                // typed response, so the caller gets the same error details.
                Logger?.WriteResponse(exResp.Response);
                response = exResp.Response.ToSingleResponse<DeliveryInfoModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<DeliveryInfoModel>(ex);
            }
            finally
            {
                // Runs on success and on failure, so the unit is released even when mapping
                // throws.
                options?.Disconnect();
            }

            return response;
        }

        /// <summary>
        /// Vincula um cliente existente para o pedido e caso seja do tipo delivery dispara o delivery service  
        /// </summary>
        /// <param name="codPedido">
        /// codPedido
        /// <br/> Inteiro
        /// <br/> 
        /// </param>
        /// <param name="param">
        /// param.CodigoCliente
        /// <br/> Inteiro
        /// <br/> 
        /// param.IncluirDelivery
        /// <br/> Boolean
        /// <br/> 
        /// </param>
        /// <returns>ExecutionResponse</returns>
        public IExecutionResponse VincularCliente(int codPedido, VincularClienteParam param)
        {
            // Starts as null so that, if nothing assigns it, the finally check sees no success and
            // rolls back.
            IExecutionResponse response = null;
            string transaction = null;
            IUnitOptions options = null;

            try
            {
                // Only CodigoCliente is set. The other fields of the update parameter keep their
                // defaults, unlike DesvincularCliente, which sets LimparTaxaEntrega.
                var paramPc = new AtualizacaoClienteParam { CodigoCliente = param.CodigoCliente };


                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options);
                var serviceDelivery = Factory.CriarDeliveryService(options);
                var serviceComumPedido = Factory.CriarComumPedidoService(options);

                // Started after the services are built and before any validation or write, so
                // every change below belongs to this transaction. The returned id is what finally
                // commits or rolls back.
                transaction = options.Unit.StartTransaction();

                // Validation runs first inside the transaction. If it throws, no write has
                // happened and finally rolls back.
                this.ValidarAlteracaoValoresInternal(options, codPedido);
                // ThrowWhenFalse turns a failed response into an exception. That skips the
                // remaining steps and leads to rollback.
                service.AlterarCliente(codPedido, paramPc).ThrowWhenFalse();

                if (param.IncluirDelivery)
                {
                    // CodigoCliente.Value throws when the code is null. Here that only matters
                    // when IncluirDelivery is true, and the generic catch then turns it into a
                    // failed, rolled-back response.
                    serviceDelivery.VincularCliente(codPedido, param.CodigoCliente.Value).ThrowWhenFalse();
                    // The send queue is refreshed after the delivery row points at the new
                    // customer.
                    serviceComumPedido.GerenciarFilaEnvio(codPedido).ThrowWhenFalse();                    
                }

                // The CRM message is created whether or not the delivery part was included.
                serviceComumPedido.CriarMensagemNovoPedidoCrm(codPedido).ThrowWhenFalse(); 

                response = new ExecutionResponse();
            }
            catch (ResponseException exResp)
            {
                Logger?.WriteResponse(exResp.Response);
                response = exResp.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                // A null transaction means creation or start failed before anything was written,
                // so there is nothing to end.
                if (transaction != null)
                {
                    // Commit needs both a non-null response and Success. Every caught exception
                    // produces a failed response, so it rolls back.
                    if (response != null && response.Success)
                        options.Unit.CommitTransaction(transaction);
                    else
                        options.Unit.RollbackTransaction(transaction);
                }
                options?.Disconnect();
            }

            return response;
        }

        /// <summary>
        /// Desvincula o cliente do pedido atual e exclui os dados de delivery caso o pedido seja do tipo delivery.
        /// </summary>
        /// <param name="codPedido">
        /// codPedido
        /// <br/> Inteiro
        /// <br/> 
        /// </param>
        /// <param name="incluirDelivery">
        /// IncluirDelivery
        /// <br/> Boolean
        /// <br/> 
        /// </param>
        /// <returns>ExecutionResponse</returns>
        public IExecutionResponse DesvincularCliente(int codPedido, bool incluirDelivery)
        {
            IExecutionResponse response = null;
            string transaction = null;
            IUnitOptions options = null;

            try
            {
                // The delivery fee is cleared only when the delivery data is also being removed.
                var paramPc = new AtualizacaoClienteParam { LimparTaxaEntrega = incluirDelivery };

                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarPedidoService(options);
                var serviceDelivery = Factory.CriarDeliveryService(options);
                var serviceComumPedido = Factory.CriarComumPedidoService(options);

                transaction = options.Unit.StartTransaction();

                // Validation runs inside the transaction, so a rejection leaves no partial change.
                this.ValidarAlteracaoValoresInternal(options, codPedido);                
                service.AlterarCliente(codPedido, paramPc).ThrowWhenFalse();

                if (incluirDelivery)
                {
                    // Order matters: unlink the delivery customer, then recompute values after the
                    // fee was cleared, then refresh the queue. Unlike VincularCliente, no CRM
                    // message is created here.
                    serviceDelivery.DesvincularCliente(codPedido).ThrowWhenFalse();
                    service.AtualizarValores(codPedido).ThrowWhenFalse();
                    serviceComumPedido.GerenciarFilaEnvio(codPedido).ThrowWhenFalse(); 
                }
                 
                response = new ExecutionResponse();
            }
            catch (ResponseException exResp)
            {
                Logger?.WriteResponse(exResp.Response);
                response = exResp.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                if (transaction != null)
                {
                    if (response != null && response.Success)
                        options.Unit.CommitTransaction(transaction);
                    else
                        options.Unit.RollbackTransaction(transaction);
                }
                options?.Disconnect();
            }

            return response;
        }

        /// <summary>
        /// Vincula o endereço a um pedido de delivery existente.
        /// </summary>
        /// <param name="codPedido">
        /// codPedido
        /// <br/> Inteiro
        /// <br/> 
        /// </param>
        /// <param name="codEndereco">
        /// codEndereco
        /// <br/> Inteiro
        /// <br/> 
        /// </param>
        /// <returns>ExecutionResponse</returns>
        public IExecutionResponse VincularEnderecoDelivery(int codPedido, int codEndereco)
        {
            // No transaction is started in this method, and the single catch also handles
            // exceptions raised by ThrowWhenFalse by wrapping them in a new ExecutionResponse.
            IExecutionResponse response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarDeliveryService(options);
                var serviceComum = Factory.CriarComumPedidoService(options);

                // The address is linked before the send queue is refreshed, so the queue step
                // works with the new address. A failure in linking skips the queue step.
                service.VincularEndereco(codPedido, codEndereco).ThrowWhenFalse();
                serviceComum.GerenciarFilaEnvio(codPedido).ThrowWhenFalse();

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return response;
        }

        /// <summary>
        /// Atualiza o tipo de entrega do delivery
        /// </summary>
        /// <param name="codPedido">
        /// codPedido
        /// <br/> Inteiro
        /// <br/> 
        /// </param>
        /// <param name="tipo">
        /// tipo
        /// <br/> EntregaTipos
        /// <br/> 
        /// </param>
        /// <returns>ExecutionResponse</returns>
        public IExecutionResponse AtualizarTipoEntrega(int codPedido, EntregaTipos tipo)
        {
            IExecutionResponse response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarDeliveryService(options);

                // The service's response is returned as is. A failed result is not thrown, so it
                // only reaches the caller through its Success flag.
                response = service.AtualizarTipoEntrega(codPedido, tipo);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return response;
        }

        /// <summary>
        /// Atualiza o status do pedido de delivery
        /// </summary>
        /// <param name="codPedido">
        /// codPedido
        /// <br/> Inteiro
        /// <br/> 
        /// </param>
        /// <param name="param">
        /// param.Status
        /// <br/> Obrigatorio
        /// <br/> DeliveryStatus
        /// <br/> 
        /// param.UsuarioRespCanc
        /// <br/> Caso Status == Cancelado
        /// <br/> Int64
        /// <br/> 
        /// param.Observacao
        /// <br/> Caso Status == Cancelado
        /// <br/> String
        /// <br/> 
        /// </param>
        /// <returns>ExecutionResponse</returns>
        public IExecutionResponse AtualizarStatus(
            int codPedido,
            AtualizacaoStatusParam param)
        {
            IExecutionResponse response = null;
            string transaction = null;
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var service = Factory.CriarDeliveryService(options);
                var serviceComum = Factory.CriarComumPedidoService(options);

                // A missing moment is filled with the database server's clock, not the application
                // host's. This changes the caller's param object before the transaction starts.
                if (!param.Momento.HasValue)
                    param.Momento = options.Unit.Db.ObterDataHoraServidor();

                transaction = options.Unit.StartTransaction();

                // The status result is kept rather than thrown. A failed update still continues to
                // the notification step, but finally then rolls back because Success is false.
                response = service.AtualizarStatus(codPedido, param);

                if (param.InserirMensagemNotificacao)
                {
                    // The notification parameters are built from param and marked with the Status
                    // change and the Delivery order type.
                    var paramNotificacao = param.CriarMensagemNotificacao(AlteracoesPedido.Status);
                    paramNotificacao.Tipo = PedidosTipo.Delivery;

                    // For changes that come from the list, the Alteracao value is
                    // AlteracoesPedido.StatusLista instead of AlteracoesPedido.Status.
                    if (param.OrigemLista)
                        paramNotificacao.Alteracao = AlteracoesPedido.StatusLista;

                    // A failed notification throws. The catch then replaces the status response
                    // with a failed one, so the status change is rolled back too.
                    serviceComum.CriarMensagemNotificacao(codPedido, paramNotificacao).ThrowWhenFalse();
                }

            }
            catch (Exception ex)
            {
                // This method has no separate ResponseException handler, so any such exception is
                // also wrapped by ExecutionResponse(ex).
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                if (transaction != null)
                {
                    if (response != null && response.Success)
                        options.Unit.CommitTransaction(transaction);
                    else
                        options.Unit.RollbackTransaction(transaction);
                }
                options?.Disconnect();
            }
            return response;
        }
    }
}
