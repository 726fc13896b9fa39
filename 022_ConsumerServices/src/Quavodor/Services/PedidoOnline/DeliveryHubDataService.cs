/*
 * Puts three data services behind one class, each created once by the factory in the constructor:
 * one for provider settings, one for integrated orders and one for shipping orders. Many methods
 * just forward their arguments and return the delegate's result, so exceptions escape to the
 * caller. The lookup, resolve and revise methods instead catch exceptions, log them, and return
 * them inside a SingleResponse or ExecutionResponse. In those methods a null lookup or a false
 * result becomes a failed response with a fixed message. Apart from the logger, the three readonly
 * delegate references are the only state, and all are set at construction.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Services;
using Consumer.Services.PedidoOnline;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using System;
using System.Collections.Generic;

namespace Quavodor.Services.PedidoOnline
{
    public class DeliveryHubDataService : ServiceBase 
    {
        /// <summary>
        /// These are readonly delegates obtained from the factory, and every public method below
        /// routes through exactly one of them.
        /// </summary>
        private readonly IAppSettingsService _appSettingsService;
        private readonly IIntegrationOrderDataService _integrationOrderDataService;
        private readonly IShippingOrderDataService _shippingOrderDataService;
        #region Construtores

        /// <summary>
        /// The logger is assigned before the factory runs. If any factory method throws, nothing
        /// here catches it and construction fails.
        /// </summary>
        public DeliveryHubDataService(ILogger logger, IDHDataFactory factory)
        {
            Logger = logger;

            _appSettingsService = factory.CreateAppSettingsService();

            _integrationOrderDataService = factory.CreateIntegrationOrderDataService();
            _shippingOrderDataService = factory.CreateShippingOrderDataService();
        }
        #endregion

        #region Appsettings Service
        /// <summary>
        /// Forwards to the settings service. Omitting subProviderId passes null, and the response
        /// is returned exactly as the service built it.
        /// </summary>
        public IExecutionResponse Configurar(short providerId, short? subProviderId = null)
        {
            var result = _appSettingsService.Configurar(providerId, subProviderId);
            return result;
        }

        public AppSettingsModel Ler(short providerId, short? subProviderId = null)
        {
            var model = _appSettingsService.Ler(providerId, subProviderId);
            return model;
        }

        /// <summary>
        /// No result is returned, so callers can see a failure here only as an exception from the
        /// settings service.
        /// </summary>
        public void ExcluirParametrosIntegracao(short providerId, short? subProviderId = null)
        {
            _appSettingsService.Excluir(providerId, subProviderId);
        }

    
        public void LimparDesconexao(short providerId, string origem)
        {
            _appSettingsService.LimparDesconexao(providerId, origem);
        }
        #endregion

        #region OrderIntegration Service

        /// <summary>
        /// This is a plain pass-through, like the three methods after it. With no try/catch,
        /// data-layer exceptions reach the caller instead of being wrapped.
        /// </summary>
        public List<OrderIntegration> ListaOrderIntegration(short providerId, StatusOrderIntegration status)
        {
            return _integrationOrderDataService.ListaOrderIntegration(providerId, status);
        }

        public List<OrderIntegration> ListarPedidosPendentes(short providerId)
        {
            return _integrationOrderDataService.ListarPedidosPendentes(providerId);
        }

        public OrderIntegration SelectWithIncludes(int id)
        {
            return _integrationOrderDataService.SelectWithIncludes(id);
        }

        public OrderIntegration SelectPorPedido(int idPedido)
        {
            return _integrationOrderDataService.SelectPorPedido(idPedido);
        }

        /// <summary>
        /// Looks up the integration by local order id through SelectPorPedidoWithIncludes. A null
        /// result becomes a failed response with a not-found message rather than an error.
        /// </summary>
        public SingleResponse<OrderIntegration> BuscarOrderIntegrationPorPedidoWithIncludes(int idPedido)
        {
            try
            {
                var orderIntegration = _integrationOrderDataService.SelectPorPedidoWithIncludes(idPedido);

                if (orderIntegration != null)
                    return new SingleResponse<OrderIntegration>(orderIntegration);
                else
                    return new SingleResponse<OrderIntegration>(false, "Não foi possível encontrar o pedido integrado.");
            }
            catch (Exception e)
            {
                // The null-conditional call lets a service built with a null logger still return
                // the exception inside the response.
                Logger?.WriteException(e);
                return new SingleResponse<OrderIntegration>(e);
            }
        }

        /// <summary>
        /// Same wrapping as above, but keyed by the integration record's own id through
        /// SelectWithIncludes rather than by order id.
        /// </summary>
        public SingleResponse<OrderIntegration> BuscarOrderIntegration(int codigoOrderIntegration)
        {
            try
            {
                var orderIntegration = _integrationOrderDataService.SelectWithIncludes(codigoOrderIntegration);

                if (orderIntegration != null)
                    return new SingleResponse<OrderIntegration>(orderIntegration);
                else
                    return new SingleResponse<OrderIntegration>(false, "Não foi possível encontrar o pedido integrado.");

            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<OrderIntegration>(e);
            }
        }

        /// <summary>
        /// Uses the same SelectPorPedidoWithProvider lookup as RetornaProvider, but returns the
        /// whole entity instead of a mapped view.
        /// </summary>
        public SingleResponse<OrderIntegration> BuscarOrderIntegrationPorPedido(int idPedido)
        {
            try
            {
                var retorno = _integrationOrderDataService.SelectPorPedidoWithProvider(idPedido);

                if (retorno != null)
                    return new SingleResponse<OrderIntegration>(retorno);
                else
                    return new SingleResponse<OrderIntegration>(false, "Não foi possível encontrar o pedido integrado.");
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<OrderIntegration>(e);
            }
        }

        /// <summary>
        /// Same not-found and exception handling as the other lookups, using the fault-items query
        /// for the order.
        /// </summary>
        public SingleResponse<OrderIntegration> BuscarOrderIntegrationPorPedidoItensErro(int idPedido)
        {
            try
            {
                var orderIntegration = _integrationOrderDataService.SelectPorPedidoWithFaultItems(idPedido);

                if(orderIntegration != null)
                    return new SingleResponse<OrderIntegration>(orderIntegration);
                else
                    return new SingleResponse<OrderIntegration>(false, "Não foi possível encontrar o pedido integrado.");
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<OrderIntegration>(e);
            }
        }

        /// <summary>
        /// Queries the shipping service, not the integration service. A failed response here
        /// concerns only the shipping record, even if the order itself is integrated.
        /// </summary>
        public SingleResponse<OrderShipping> SelectEntregaPorPedido(int codPedido)
        {
            try
            {
                var retorno = _shippingOrderDataService.SelectPorPedido(codPedido);

                if (retorno != null)
                    return new SingleResponse<OrderShipping>(retorno);
                else
                    return new SingleResponse<OrderShipping>(false, "Não foi possível encontrar a entrega integrada do pedido.");

            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<OrderShipping>(e);
            }
        }

         #endregion

        #region Métodos auxiliares
        /// <summary>
        /// Unlike the Buscar methods, a missing integration returns a response wrapping null data
        /// instead of the not-found failure used above, so callers must check the data for null.
        /// </summary>
        public SingleResponse<vmPedidoProvider> RetornaProvider(int idPedido)
        {
            try
            {
                vmPedidoProvider responseData = null;
                var integracaoPedido = _integrationOrderDataService.SelectPorPedidoWithProvider(idPedido);

                if (integracaoPedido != null)
                {
                    // DELIVERYHUBPROVIDER is dereferenced without a null check. If it is null, the
                    // resulting exception is handled by the catch below.
                    responseData = new vmPedidoProvider
                    {
                        Provider = integracaoPedido.DELIVERYHUBPROVIDER.NAME,
                        CNPJ = integracaoPedido.DELIVERYHUBPROVIDER.DOCUMENTNUMBER,
                        MerchantId = integracaoPedido.MERCHANTID,
                        OriginalId = integracaoPedido.ORIGINALID,
                        DisplayId = integracaoPedido.DISPLAYID,
                        Cancelado = integracaoPedido.ISCANCELED,
                        PermiteEntrega = integracaoPedido.ISSHIPPABLE
                    };
                }
                return new SingleResponse<vmPedidoProvider>(responseData);

            }
            catch (Exception e)
            {
                Logger.WriteException(e);
                return new SingleResponse<vmPedidoProvider>(e);
            }
        }

        /// <summary>
        /// There is no try/catch here, so an exception from ObterUltimoPedidoStatus propagates even
        /// though the result type is a response wrapper.
        /// </summary>
        public SingleResponse<StatusOrderIntegration> ObterPedidoStatus(int orderIntegrationId)
        {
            var status = _integrationOrderDataService.ObterUltimoPedidoStatus(orderIntegrationId);
            return new SingleResponse<StatusOrderIntegration>(status);
        }

        /// <summary>
        /// The settings service already returns a response object, so it is passed back unchanged.
        /// </summary>
        public SingleResponse<DeliveryIntegration.Domain.Models.ProviderInfo> SelecionarProvider(short id)
        {
            var result = _appSettingsService.SelecionarProvider(id);
            return result;
        }

        /// <summary>
        /// A null from the settings service is returned as is.
        /// </summary>
        public short? ObterCodigoDeliveryCustom()
        {
            return _appSettingsService.ObterPrimeiraIntegracaoDeliveryCustom();
        }

        public SingleResponse<short?> SalvarProvider(ProviderUpdateParam param)
        {
            var result = _appSettingsService.SalvarProvider(param);
            return result;
        }

        /// <summary>
        /// Both arguments pass straight through, and the settings service's response is returned
        /// unchanged.
        /// </summary>
        public IExecutionResponse SalvarConfig(short providerId, AppSettingsModel model)
        {
            var result = _appSettingsService.SalvarConfig(providerId, model);
            return result;
        }

        /// <summary>
        /// Turns the data service's boolean into a response. True gives a default ExecutionResponse
        /// and false gives a failure with a fixed message, while an exception is logged and
        /// wrapped.
        /// </summary>
        public IExecutionResponse ResolverPedido(int orderIntegrationId)
        {
            try
            {
                if (_integrationOrderDataService.ResolverPedido(orderIntegrationId))
                    return new ExecutionResponse();
                else
                    return new ExecutionResponse(false, "Não foi possível alterar o status do pedido.");
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }

        /// <summary>
        /// Same boolean-to-response pattern as ResolverPedido, keyed by order id and fault item id.
        /// </summary>
        public IExecutionResponse RevisarFaultItem(int idPedido, int faultItemId)
        {
            try
            {
                if(_integrationOrderDataService.RevisarFaultItem(idPedido, faultItemId))
                    return new ExecutionResponse();
                else 
                    return new ExecutionResponse(false, "Não foi possível revisar o item.");
            }
            catch(Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }

        /// <summary>
        /// Returns the data service's boolean directly with no try/catch, so callers see both false
        /// results and raw exceptions.
        /// </summary>
        public bool DesfazerAtendimentoPedido(int localOrderId, int orderIntegrationId)
        {
            var result = _integrationOrderDataService.DesfazerAtendimentoPedido(localOrderId, orderIntegrationId);
            return result;
        }

        /// <summary>
        /// All four arguments are forwarded in the same order. As with the method above, exceptions
        /// are not caught here.
        /// </summary>
        public bool ConfirmarPedidoSemNotificarProvider(int orderIntegrationId, int localOrderId, int localUserId, string machine)
        {
            var result = _integrationOrderDataService.ConfirmarPedidoSemNotificarProvider(orderIntegrationId, localOrderId, localUserId, machine);
            return result;
        }

        #endregion        

        #region Público

        /// <summary>
        /// Returns the settings service's ListResponse unchanged for the given provider id.
        /// </summary>
        public ListResponse<OpenDeliveryOriginProvider> ListarProvidersLogisticaAtivos(short providerId)
        {
            var result = _appSettingsService.ListarProvidersLogisticaAtivos(providerId);
            return result;
        }

        #endregion
    }
}
