/*
 * Exposes the delivery-related order operations, each as one self-contained call that opens its
 * own database unit with UnitUtils.Create and releases it with Disconnect in a finally block. Each
 * method either asks the unit's repositories directly or hands the open unit to a service built by
 * Factory and returns that service's response unchanged. Exceptions are never rethrown: they are
 * logged and turned into a failed response of the method's return type, so callers must check the
 * response rather than catch.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
#nullable enable

using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using System;
using System.Threading.Tasks;
using Consumer.Abstractions.Data;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Microsoft.VisualBasic;
using CALVONO.Common;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService : HubService, IVendaHubService
    {
        
        /// <summary>
        /// Returns true while the order still awaits delivery, and false once the order has a
        /// DATADELETE value or its delivery row has an ENTREGUEEM value. For example, an order with
        /// no DATADELETE whose delivery has a null ENTREGUEEM yields true.
        /// </summary>
        public CommonObjects.Responses.SingleResponse<bool> VerificarEntregaPendente(int codPedido)
        {
            CommonObjects.Responses.SingleResponse<bool> result;
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                bool entregaPendente = true;

                // The order and its delivery are both looked up by codPedido, so the delivery row
                // shares the order's key.
                var pedido = options.Unit.Pedido.Find(codPedido);
                if (pedido is null)
                {
                    // A missing order or delivery is thrown as DBKeyNotFoundException with the
                    // order code and ends as a failed response through the catch below, not as
                    // false.
                    throw new DBKeyNotFoundException(codPedido.ToString());
                }

                var delivery = options.Unit.Delivery.Find(codPedido);


                if (delivery is null) { throw new DBKeyNotFoundException(codPedido.ToString()); }

                // Verificar se o pedido esta cancelado.
                if (pedido.DATADELETE != null)
                {
                    entregaPendente = false;
                }

                // Verificar se o delivery possui a data que foi entregue.
                else if (delivery.ENTREGUEEM != null)
                {
                    entregaPendente = false;
                }

                result = new(entregaPendente);

            }
            catch (Exception exception)
            {
                // Every failure path, including Create failing, lands here, so the method returns
                // a response carrying the exception instead of throwing.
                Logger?.WriteException(exception);
                result = new(exception);
            }
            finally
            {
                // options stays null if UnitUtils.Create itself throws, hence the null-conditional
                // call.
                options?.Disconnect();
            }
            return result;
        }

        /// <summary>
        /// Delegates to the order service built on this method's unit, so the service works within
        /// the same unit that is disconnected below.
        /// </summary>
        public IExecutionResponse AtribuirDocumento(int codPedido, DocumentoClienteParam param)
        {
            IExecutionResponse result;
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarPedidoService(options);
                result = pedidoService.AtribuirDocumento(codPedido, param);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                // The return type is an interface, so errors are wrapped in a SingleResponse<bool>
                // that carries the exception.
                result = new SingleResponse<bool>(exception);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }

        /// <summary>
        /// Overload that checks whether delivery is available for a provider at a coordinate pair,
        /// delegating to the order-integration service.
        /// </summary>
        public async Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(OrderOriginProvider provider, OpenDeliveryOriginProvider? subProvider, double latitude, double longitude)
        {
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarIntegracaoPedidoService(options);
                var retorno = await pedidoService.ObterLiberacaoDeliveryAsync(provider, subProvider, latitude, longitude);
                return retorno;
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                return new SingleResponse<LiberacaoDeliveryModel>(exception);
            }
            finally
            {
                // Because the return follows the await, this finally runs only after the delegated
                // call has completed, so the unit stays open for the whole asynchronous operation.
                options?.Disconnect();
            }
        }

        /// <summary>
        /// Same check as the coordinate overload, but identified by an existing order code.
        /// </summary>
        public async Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(OrderOriginProvider provider, OpenDeliveryOriginProvider? subProvider, int codPedido)
        {
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var pedidoService = Factory.CriarIntegracaoPedidoService(options);
                var retorno = await pedidoService.ObterLiberacaoDeliveryAsync(provider,subProvider, codPedido);                
                return retorno;
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                return new SingleResponse<LiberacaoDeliveryModel>(exception);
            }
            finally
            {
                options?.Disconnect();
            }
        }

        /// <summary>
        /// Requests a delivery for an order against a previously obtained quote, identified by
        /// cotacaoId, with the chosen payment form.
        /// </summary>
        public async Task<SingleResponse<RetornoSolicitacaoDeliveryModel>> SolicitarEntregaDeliveryAsync(OrderOriginProvider provider, OpenDeliveryOriginProvider? subProvider, int codPedido, int codUsuario, string cotacaoId, FormaPagamentoEntrega formaPagamento)
        {
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var integracaoPedidoService = Factory.CriarIntegracaoPedidoService(options);

                SingleResponse<RetornoSolicitacaoDeliveryModel> retorno = await integracaoPedidoService.SolicitarEntregaDeliveryAsync(provider, subProvider, codPedido, codUsuario, cotacaoId, formaPagamento);

                return retorno;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<RetornoSolicitacaoDeliveryModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
        }
        /// <summary>
        /// Fetches delivery tracking for an order through the order-integration service.
        /// </summary>
        public async Task<SingleResponse<RastreamentoPedidoResponseModel>> ObterRastreamentoEntregaAsync(int codigoPedido)
        {
            SingleResponse<RastreamentoPedidoResponseModel> result = new() { Success = false };
            IUnitOptions? options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var integracaoPedidoService = Factory.CriarIntegracaoPedidoService(options);
                result = await integracaoPedidoService.ObterRastreamentoEntregaAsync(codigoPedido);
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                result = new SingleResponse<RastreamentoPedidoResponseModel>(exception);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }
    }
}
