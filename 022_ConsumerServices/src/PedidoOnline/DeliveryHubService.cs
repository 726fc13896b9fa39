/*
 * Puts one entry point in front of several delivery-integration services. The constructor pulls
 * each service from a factory once, and most methods forward to one of them, either passing the
 * caller's provider on or fixing it to iFood. Order events, confirmation, status changes,
 * cancellation and courier requests go to the order service. Stores and logistics links go to the
 * merchant service. Authorization goes to the iFood or Keeta service. Settings entry 4 is read for
 * its IfoodConfig access token and comma-separated merchant ids, and written by SalvarMerchants.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using Consumer.Logs.Observability;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Interfaces.Services.IntegrationOrder;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Domain.Models.Reviews;
using DeliveryIntegration.Service;
using DeliveryIntegration.Service.Ifood.Interfaces;
using DeliveryIntegration.Service.Keeta;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Consumer.Services.PedidoOnline
{
    public class DeliveryHubService
    {
        private readonly ILogger _logger;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IIntegrationOrderService _integrationOrderService;
        private readonly IShippingOrderService _shippingOrderService;
        private readonly IIfoodService _ifoodService;
        /// <summary>
        /// Null when the factory given to the constructor does not implement
        /// IKeetaDHServiceFactory; only the Keeta branches below use it.
        /// </summary>
        private readonly IAuthKeetaService _keetaAuthService;
        private readonly IIntegrationMerchantService _integrationMerchantService;
        private readonly IIntegrationReviewsService _integrationReviewsService;
        private readonly IIntegrationProviderService _integrationProviderService;
        private readonly IIntegrationHandshakeService _integrationHandshakeService;

        /// <summary>
        /// Each service is requested from the factory exactly once here and then shared by every
        /// call on this instance.
        /// </summary>
        public DeliveryHubService(ILogger logger, DeliveryIntegration.Service.IDHServiceFactory factory)
        {
            _logger = logger;
            _appSettingsService = factory.CreateAppSettingsService();
            _integrationOrderService = factory.CreateIntegrationOrderService();
            _ifoodService = factory.CreateIfoodService();
            _integrationMerchantService = factory.CreateIntegrationMerchantService();
            _shippingOrderService = factory.CreateShippingOrderService();
            _integrationReviewsService = factory.CreateIntegrationReviewsService();
            // The as-cast yields null for a factory without the Keeta interface, and ?. then skips
            // the call instead of throwing.
            _keetaAuthService = (factory as IKeetaDHServiceFactory)?.CreateAuthKeetaService();
            _integrationProviderService = factory.CreateIntegrationProviderService();
            _integrationHandshakeService = factory.CreateIntegrationHandshakeService();
        }

        /// <summary>
        /// Synchronous pass-through to the handshake service for the given provider.
        /// </summary>
        internal List<OrderIntegration> ListarNegociacoesPendentes(short providerId)
        {
            return _integrationHandshakeService.ListarNegociacoesPendentes(providerId);
        }

        internal async Task<List<EventoModel>> ReceberEventos(short providerId, short? subProviderId = null)
        {
            // For providerId 4, events are fetched only when settings entry 4 holds a non-empty
            // access token. Otherwise the method logs and returns null rather than an empty list,
            // so callers must handle null.
            if (providerId == 4)
            {
                var accessToken = _appSettingsService.Ler(4)?.IfoodConfig?.AccessToken;

                if (string.IsNullOrEmpty(accessToken))
                {
                    _logger?.WriteInfo($"Token ifood não disponível");
                    return null;
                }
            }

            // A null subProviderId stays null through the nullable enum cast; any other value
            // becomes the enum value with that number, whether or not a member is defined for it.
            return await _integrationOrderService.ReceberEventos(providerId, (OpenDeliveryOriginProvider?)subProviderId);
        }



        /// <summary>
        /// Replaces the merchant id list in settings entry 4 and passes the whole entry, as just
        /// read, back to SalvarConfig. ObterAvaliacao later splits this string on commas.
        /// </summary>
        internal void SalvarMerchants(string MerchantsIds)
        {
            var appSettings = _appSettingsService.Ler(4);
            appSettings.IfoodConfig.MerchantsIds = MerchantsIds;
            _appSettingsService.SalvarConfig(4, appSettings);
        }
        /// <summary>
        /// For iFood the link comes from SolicitarUrlCodigoVinculo. For Keeta it is built from
        /// solicitacaoLink.LinkRedirecionamento, and the response goes through ThrowWhenFalse
        /// before Model is taken. Any other provider gets null, and subProvider is never read.
        /// </summary>
        internal async Task<string> SolicitarLinkIntegracao(OrderOriginProvider provider, OpenDeliveryOriginProvider? subProvider = null, Modelos.SolicitacaoLinkParam solicitacaoLink = null)
        {
            string url = null;

            if (provider == OrderOriginProvider.Ifood)
            {
                url = await _ifoodService.SolicitarUrlCodigoVinculo();
            }
            else if (provider == OrderOriginProvider.Keeta)
            {
                var urlResponse = await _keetaAuthService.GetAuthorizationUrlAsync(solicitacaoLink.LinkRedirecionamento);

                urlResponse.ThrowWhenFalse();
                url = urlResponse.Model;

            }

            return url;
        }
        public void SalvarDadosAutorizacao(OrderOriginProvider provider, OpenDeliveryOriginProvider? subProvider, string urlRedirecionamento)
        {

            // Only Keeta stores authorization data; for every other provider the call does
            // nothing.
            if (provider == OrderOriginProvider.Keeta)
            {
                _keetaAuthService.SaveAuthorizationData(urlRedirecionamento).ThrowWhenFalse();
            }
        }
        public async Task<bool> AutorizarTokenAcesso(int providerId, string authorizationCode = null)
        {
            bool retorno = false;
            // iFood exchanges the given authorization code. Keeta ignores the code and reports
            // whether GetAccessTokenAsync succeeded. Any other providerId yields false.
            if (providerId == (int)OrderOriginProvider.Ifood)
            {
                retorno = await _ifoodService.AutorizarTokenAcesso(authorizationCode);
            }
            else if (providerId == (int)OrderOriginProvider.Keeta)
            {
                var response = await _keetaAuthService.GetAccessTokenAsync();
                retorno = response.Success;
            }

            return retorno;
        }
        internal async Task<StatusChangeResult> ConfirmarPedido(int orderIntegrationId, int? orderLocalId, int localUserId, string machine)
        {
            // Pass-through to the order service with the local order, user and machine used for
            // the confirmation.
            return await _integrationOrderService.ConfirmarPedido(orderIntegrationId, orderLocalId, localUserId, machine);
        }

        public async Task<IExecutionResponse> SolicitarCancelamentoPedidoAsync(int orderIntegrationId, Modelos.CancelamentoPedidoParam param)
        {
            // Every exception raised in the try is logged and turned into a failed response, so
            // callers get a result, never an exception; the separate catches only choose the
            // message.
            try
            {
                // Maps the caller's reason and cancellation type onto the integration's request
                // model.
                var cancelParam = new SolicitacaoCancelamentoParam
                {
                    Motivo = param.Motivo,
                    Tipo = param.TipoCancelamento
                };
                var cancelResult = await _integrationOrderService.SolicitarCancelamentoPedido(orderIntegrationId, cancelParam);
                // A false result becomes a failed response with a generic message, not an
                // exception.
                if (cancelResult)
                {
                    return new ExecutionResponse(true, "Cancelamento solicitado com sucesso.");
                }
                return new ExecutionResponse(false, "Não foi possível efetuar o cancelamento.");
            }
            catch (HttpRequestException ex)
            {
                _logger.WriteException(ex);
                return new ExecutionResponse(false, "Erro na requisição HTTP ao solicitar o cancelamento do pedido. Verifique sua internet e tente novamente mais tarde.");
            }
            catch (System.TimeoutException ex)
            {
                _logger.WriteException(ex);
                return new ExecutionResponse(false, "Tempo de espera foi excedido ao solicitar o cancelamento do pedido. Verifique sua internet e tente novamente mais tarde.");
            }
            catch (OperationCanceledException ex)
            {
                _logger.WriteException(ex);
                return new ExecutionResponse(false, "Task foi cancelada ao solicitar o cancelamento do pedido. Tente novamente mais tarde.");
            }
            catch (Exception ex)
            {
                _logger.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
        internal async Task<IExecutionResponse> AlterarStatusPedido(OrderStatus status, int orderIntegrationId)
        {
            // A success returns at once. A failure with an empty message gets the default text
            // before the permanent-error check.
            var resultado = await _integrationOrderService.AlterarStatusPedidoComResultado(status, orderIntegrationId);

            if (resultado.Success)
                return new ExecutionResponse(true, "Status alterado.");

            var mensagem = string.IsNullOrEmpty(resultado.Message) ? "Não foi possível efetuar a mudança de status." : resultado.Message;

            // A permanent failure is logged with its status and error codes and thrown instead of
            // returned, so callers can tell it apart from a transient failure, which comes back as
            // a false response.
            if (resultado.ErroPermanente)
            {
                _logger?.WriteInfo($"Erro permanente ao alterar status (StatusCode={resultado.StatusCode}, ErrorCode={resultado.ErrorCode}): {mensagem}. Sinalizando descarte da mensagem.");
                throw new EnvioStatusPermanenteException(mensagem, resultado.StatusCode, resultado.ErrorCode);
            }

            return new ExecutionResponse(false, mensagem);
        }

        /// <summary>
        /// This and the merchant methods below forward unchanged to the merchant service for the
        /// given app.
        /// </summary>
        internal async Task<ListResponse<LojaStatusModel>> ObterStatusLojaAsync(OrderOriginProvider app)
        {
            return await _integrationMerchantService.ObterStatusLoja(app);
        }

        internal async Task<ListResponse<LojaModel>> ObterLojas(OrderOriginProvider app)
        {
            return await _integrationMerchantService.ObterLojas(app);
        }

        internal async Task<IExecutionResponse> VincularLojaAsync(OrderOriginProvider app)
        {
            return await _integrationMerchantService.VincularLojaAsync(app);
        }

        internal async Task<IExecutionResponse> VincularServicoLogisticaAsync(OrderOriginProvider app, MerchantDto merchant)
        {
            return await _integrationMerchantService.VincularServicoLogisticaAsync(app, merchant);
        }

        internal async Task<IExecutionResponse> RemoverServicoLogisticaAsync(OrderOriginProvider app, MerchantDto merchant)
        {
            return await _integrationMerchantService.RemoverServicoLogisticaAsync(app, merchant);
        }

        internal async Task<IExecutionResponse> ValidarCredenciaisServicoLogisticaAsync(OrderOriginProvider app, OpenDeliveryConfig config)
        {
            return await _integrationMerchantService.ValidarCredenciaisServicoLogisticaAsync(app, config);
        }

        internal async Task<IExecutionResponse> AlterarStatusLojaAsync(OrderOriginProvider app, bool online)
        {
            return await _integrationMerchantService.AlterarStatusLojaAsync(app, online);
        }
        internal async Task<List<CancellationType>> ListaCodigosCancelamentos(int orderIntegrationId)
        {
            // Pass-through listing the cancellation codes for one integrated order.
            return await _integrationOrderService.ListaCodigosCancelamentos(orderIntegrationId);
        }

        /// <summary>
        /// The coordinate overload always queries iFood; the overload below takes the provider and
        /// a local order id.
        /// </summary>
        internal async Task<LiberacaoDeliveryModel> ObterLiberacaoDelivery(double latitude, double longitude)
        {
            return await _integrationOrderService.ObterLiberacaoDelivery(OrderOriginProvider.Ifood, latitude, longitude);
        }

        internal async Task<LiberacaoDeliveryModel> ObterLiberacaoDelivery(OrderOriginProvider provider, int localOrderId, OpenDeliveryOriginProvider? subProvider = null)
        {
            return await _integrationOrderService.ObterLiberacaoDelivery(provider, localOrderId, subProvider);
        }

        /// <summary>
        /// Fixed to iFood, as are CancelarEntregador and ObterRastreamentoEntrega below;
        /// SolicitarEntregador takes the provider instead.
        /// </summary>
        internal async Task<RetornoSolicitacaoDeliveryModel> SolicitarEntregaDelivery(PedidoEntregaModel order, LogSobDemandaModel log)
        {
            return await _integrationOrderService.SolicitarEntregaDelivery(OrderOriginProvider.Ifood, order, log);
        }

        internal async Task<RetornoSolicitacaoDeliveryModel> SolicitarEntregador(OrderOriginProvider provider, int localOrderId, int localUserId, FormaPagamentoEntrega formaPagamento = null, LogSobDemandaModel log = null, OpenDeliveryOriginProvider? subProvider = null)
        {
            return await _integrationOrderService.SolicitarEntregador(provider, localOrderId, localUserId, formaPagamento, log, subProvider);
        }

        internal async Task<ExecutionResponse> CancelarEntregador(int orderIntegrationId)
        {
            // The initial false is replaced by the awaited boolean, and the response carries no
            // message.
            ExecutionResponse result = new ExecutionResponse() { Success = false };

            result.Success = await _integrationOrderService.CancelarEntregador(OrderOriginProvider.Ifood, orderIntegrationId);

            return result;
        }

        internal async Task<RastreamentoPedidoResponseModel> ObterRastreamentoEntrega(int localOrderId)
        {
            return await _integrationOrderService.RastrearPedido(OrderOriginProvider.Ifood, localOrderId);
        }

        internal async Task<List<AvaliacoesModel>> ObterAvaliacao(OrderOriginProvider provider, DateTime dataInicial, DateTime dataFinal, int quantidade)
        {
            // The provider is passed through, but the merchant ids always come from IfoodConfig in
            // settings entry 4.
            var retorno = new List<AvaliacoesModel>() { };

            // With no settings, no IfoodConfig or no ids, this is null and the loop runs over an
            // empty array, so an empty list is returned.
            var ids = _appSettingsService.Ler(4)?.IfoodConfig?.MerchantsIds?.Split(',');

            // One review query per id, each awaited before the next, so "a,b" yields two entries
            // in that order.
            foreach (var id in ids ?? new string[0])
                retorno.Add(await _integrationReviewsService.ObterAvaliacoes(provider, 1, quantidade, dataInicial, dataFinal, id));

            return retorno;
        }

        public async Task<IExecutionResponse> InicializarAsync(OrderOriginProvider provider, bool forcarAtualizacao = false)
        {
            // Forwards to the provider service; forcarAtualizacao defaults to false.
            return await _integrationProviderService.InicializarAsync(provider, forcarAtualizacao);
        }
    }
    /// <summary>
    /// Carries the HTTP status and error code of a permanent status-change failure, and either may
    /// be null.
    /// </summary>
    public class EnvioStatusPermanenteException : Exception
    {
        public int? StatusCode { get; }
        public string ErrorCode { get; }
        public EnvioStatusPermanenteException(string message, int? statusCode, string errorCode) : base(message)
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
        }
    }
}
