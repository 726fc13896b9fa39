/*
 * Connects local orders to an Open Delivery logistics provider: it quotes a courier delivery,
 * requests and cancels couriers, and polls the integration hub for provider events. Every outbound
 * provider call first resolves the provider's config and token through the auth service. It then
 * builds a request whose shared merchant, address, vehicle and price fields come from
 * InicializarBaseDelivery. A courier request stores an OrderShipping row keyed by a locally
 * generated GUID. Later ACCEPTED or REJECTED events match that row by the same GUID, fetch
 * delivery details and may import an OrderIntegration record. Every public method except
 * AlterarStatusPedidoAsync logs and rethrows on failure.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.RequestResults;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.RequestResults;
using DeliveryIntegration.Domain;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.EnumsConsumer;
using DeliveryIntegration.Domain.Extensions;
using DeliveryIntegration.Domain.Interfaces;
using DeliveryIntegration.Domain.Interfaces.Repositories;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Domain.Models.Responses;
using DeliveryIntegration.Infra.CrossCutting.Extensions;
using DeliveryIntegration.Infra.CrossCutting.ExtensionMethods;
using DeliveryIntegration.Service.OpenDelivery.Enums;
using DeliveryIntegration.Service.OpenDelivery.Models;
using DeliveryIntegration.Service.OpenDelivery.Models.Request;
using DeliveryIntegration.Service.OpenDelivery.Models.Response;
using DeliveryIntegration.Service.OpenDelivery.Utils;
using DeliveryIntegration.Service.OrderIntegrationHub;
using DeliveryIntegration.Service.OrderIntegrationHub.Models.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LoggingAPI = Consumer.CommonObjects.Logging;

namespace DeliveryIntegration.Service.OpenDelivery.Services
{
    public class OpenDeliveryLogisticsService : BaseService, IOpenDeliveryLogisticsService
    {
        private readonly IOpenDeliveryAuthService _openDeliveryAuthService;
        private readonly IOpenDeliveryLogisticsApi _openDeliveryLogisticsApi;
        private readonly IOrderIntegrationApiService _orderIntegrationApiService;
        private readonly IOrderDataService _orderDataService;
        private readonly IConfigRepositorio _configRepositorio;
        private readonly IPedidosRepositorio _pedidosRepositorio;
        private readonly IDeliveryRepositorio _deliveryRepositorio;
        private readonly IEnderecoRepositorio _enderecoRepositorio;
        private readonly IOrderIntegrationRepositorio _orderIntegrationRepositorio;
        private readonly IOrderShippingRepositorio _orderShippingRepositorio;

        /// <summary>
        /// Repositories are created once from the factory here, so every method of one service
        /// instance shares the same repository objects.
        /// </summary>
        public OpenDeliveryLogisticsService(
            LoggingAPI.ILogger logger,
            IOpenDeliveryAuthService openDeliveryAuthService,
            IOpenDeliveryLogisticsApi openDeliveryLogisticsApi,
            IOrderIntegrationApiService orderIntegrationApiService,
            IOrderDataService orderDataService,
            IDHRepositoryFactory repositoryFactory
        ) : base(logger, nameof(OpenDeliveryLogisticsService))
        {
            _openDeliveryAuthService = openDeliveryAuthService;
            _openDeliveryLogisticsApi = openDeliveryLogisticsApi;
            _orderIntegrationApiService = orderIntegrationApiService;
            _orderDataService = orderDataService;
            _configRepositorio = repositoryFactory.CreateConfigRepositorio();
            _pedidosRepositorio = repositoryFactory.CreatePedidosRepositorio();
            _deliveryRepositorio = repositoryFactory.CreateDeliveryRepositorio();
            _enderecoRepositorio = repositoryFactory.CreateEnderecoRepositorio();
            _orderIntegrationRepositorio = repositoryFactory.CreateOrderIntegrationRepositorio();
            _orderShippingRepositorio = repositoryFactory.CreateOrderShippingRepositorio();
        }

        #region IOpenDeliveryLogisticsService

        /// <summary>
        /// Quotes a delivery for a local order without booking it. It loads the PEDIDOS row and its
        /// DELIVERY row, sends an availability simulation and maps the returned fee and ETAs into a
        /// LiberacaoDeliveryModel. It throws when the order, the delivery row or a successful
        /// response is missing.
        /// </summary>
        public async Task<LiberacaoDeliveryModel> ObterLiberacaoDeliveryAsync(OpenDeliveryOriginProvider openDeliveryProvider, int localOrderId)
        {
            try
            {
                var config = _openDeliveryAuthService.GetConfig((short)openDeliveryProvider);
                var token = await _openDeliveryAuthService.GetTokenAsync(config);

                PEDIDOS pedidos = _pedidosRepositorio.Select(localOrderId);
                if (pedidos == null)
                    throw new Exception($"Pedido não encontrado.");

                DELIVERY delivery = _deliveryRepositorio.SelectPorPedido(pedidos.CODIGO);
                if (delivery == null)
                    throw new Exception($"Delivery não encontrado.");

                // onlinePayment is set before InicializarBaseDelivery, which fills only the
                // merchant, address, vehicle, time-limit and price fields and leaves this flag as
                // set.
                var availabilityDelivery = new SimulateDeliveryRequest { onlinePayment = true };
                InicializarBaseDelivery(availabilityDelivery, config.MerchantId, pedidos, delivery);

                var result = await _openDeliveryLogisticsApi.AvailabilityAsync(
                    openDeliveryProvider,
                    token,
                    availabilityDelivery);

                // The body is deserialized before the success check, and both a failed call and a
                // body that deserializes to null take the same throw path, with the raw status and
                // content in the message.
                var response = result.Content.DeserializeToObject<SimulateDeliveryResponse>();
                if (!result.Success || response == null)
                    throw new Exception($"StatusCode: {result.StatusCode}. Message: {result.Content}");

                // Times are measured in seconds from the start of pickup, which is the pickup ETA
                // minus its minutes. Example: pickup ETA 12:30 with 10 minutes gives a start of
                // 12:20. A delivery ETA of 12:50 then gives min 1200 s, and a max delivery time of
                // 13:05 gives max 2700 s. Negative spans clamp to 0, and both stay 0 when no ETAs
                // come back.
                int tempMin = 0;
                int tempMax = 0;
                if (response.ETAs != null)
                {
                    var startPickup = response.ETAs.pickupEtaDatetime.AddMinutes(-response.ETAs.pickupEtaInMinutes);
                    tempMin = Math.Max(0, (int)(response.ETAs.deliveryEtaDatetime - startPickup).TotalSeconds);
                    tempMax = Math.Max(0, (int)(response.ETAs.maxDeliveryTime - startPickup).TotalSeconds);
                }
                // A missing price yields a fee of 0. The quote always has gross equal to net, with
                // no surcharge or discount.
                var deliveryFee = response.deliveryPrice.price != null ? (double)response.deliveryPrice.price.value : 0d;

                var reponseModel = new LiberacaoDeliveryModel
                {
                    cotacao = new Cotacao
                    {
                        valorBruto = deliveryFee,
                        acrescimo = 0,
                        desconto = 0,
                        valorLiquido = deliveryFee
                    },
                    tempoDelivery = new TempoDelivery
                    {
                        min = tempMin,
                        max = tempMax
                    }
                };

                return reponseModel;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    _logger.WriteError(ex, $"Erro Open Delivery - {nameof(ObterLiberacaoDeliveryAsync)} [{openDeliveryProvider}]. {ex.Message}", logContext: _logContext);
                    _logger.WriteException(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Books a courier for a local order. It sends a new-delivery request, tries to fetch the
        /// tracking URL, then records an OrderShipping row that later events are matched against.
        /// It returns the locally generated external id and the tracking URL, which may be empty.
        /// </summary>
        public async Task<RetornoSolicitacaoDeliveryModel> SolicitarEntregadorAsync(OpenDeliveryOriginProvider openDeliveryProvider, int localOrderId, int localUserId, FormaPagamentoEntrega formaPagamento)
        {
            try
            {
                var config = _openDeliveryAuthService.GetConfig((short)openDeliveryProvider);
                var token = await _openDeliveryAuthService.GetTokenAsync(config);

                PEDIDOS pedido = _pedidosRepositorio.Select(localOrderId);
                if (pedido == null)
                    throw new Exception($"Pedido não encontrado.");

                DELIVERY delivery = _deliveryRepositorio.SelectPorPedido(pedido.CODIGO);
                if (delivery == null)
                    throw new Exception($"Delivery não encontrado.");

                // The delivery id is generated here rather than by the provider. The same GUID
                // goes into the request, the detail lookup and OrderShipping.EXTERNALID, which is
                // how ProcessarEventosInternalAsync later finds this shipping from an event's
                // orderId.
                var orderId = Guid.NewGuid();
                var newDelivery = new NewDeliveryRequest
                {
                    orderId = orderId,
                    orderDisplayId = pedido.CODIGO.ToString(),
                    //LOJA NÃO NOTIFICADA DE NADA. INFOS SERÃO CONFIRMADAS PELOS MÉTODOS DE EVENTOS.
                    notifyReadyForPickup = false,
                    notifyPickup = false,
                    notifyConclusion = false,
                    customerName = delivery.NOME
                };

                // This runs after the object initializer, so the shared merchant, address and
                // price fields are added to the request that already has its order and
                // notification fields set.
                InicializarBaseDelivery(newDelivery, config.MerchantId, pedido, delivery);

                //Pagamento
                if (formaPagamento != null && formaPagamento.online)
                {
                    newDelivery.payments = new Payments
                    {
                        method = PaymentMethodEnum.ONLINE,
                        wirelessPos = false
                    };
                }
                else
                {
                    // The offline method is parsed by member name, case-sensitively by default. A
                    // null payment, an empty metodo or a string that names no member all fall back
                    // to CASH.
                    var paymentMethod = formaPagamento != null && !string.IsNullOrEmpty(formaPagamento.metodo) &&
                        Enum.TryParse<PaymenOfflineMethodEnum>(formaPagamento.metodo, out var parsedMethod) ?
                        parsedMethod : PaymenOfflineMethodEnum.CASH;
                    // The amount prefers the payment's valor, then the order total, then 0.
                    // Example: formaPagamento null and VALORTOTAL null gives 0. A valor of 52.5
                    // gives 52.5 regardless of the order total.
                    var paymentValue = (decimal)(formaPagamento?.valor ?? (double)(pedido.VALORTOTAL ?? 0));
                    newDelivery.payments = new Payments
                    {
                        method = PaymentMethodEnum.OFFLINE,
                        wirelessPos = true,
                        offlineMethod = new List<OfflineMethod>
                        {
                            new OfflineMethod
                            {
                                type = paymentMethod,
                                amount = new Price
                                {
                                    currency = "BRL",
                                    value = paymentValue
                                }
                            }
                        }
                    };
                }
                // Change is set after either branch, so it is always present with a value of 0,
                // both online and offline.
                newDelivery.payments.change = new Price
                {
                    currency = "BRL",
                    value = 0
                };

                var result = await _openDeliveryLogisticsApi.NewDeliveryAsync(
                    openDeliveryProvider,
                    token,
                    newDelivery);

                var response = result.Content.DeserializeToObject<NewDeliveryResponse>();
                if (!result.Success || response == null)
                    throw new Exception($"StatusCode: {result.StatusCode}. Message: {result.Content}");

                // A failure of the detail lookup is swallowed, so the courier booking still
                // succeeds with an empty tracking URL. The URL is filled in later when an ACCEPTED
                // or REJECTED event for this GUID is processed.
                string trackingUrl = string.Empty;
                try
                {
                    var resultDelivery = await _openDeliveryLogisticsApi.DeliveryDetailsAsync(
                        openDeliveryProvider,
                        token,
                        orderId);

                    var deliveryDetails = resultDelivery.Content.DeserializeToObject<DeliveryDetailsResponse>();
                    if (resultDelivery.Success && deliveryDetails != null)
                    {
                        trackingUrl = deliveryDetails.externalTrackingURL;
                    }
                }
                catch (Exception)
                {
                }

                // VALUE takes valorEntrega when present, otherwise valor, and is null when
                // formaPagamento is null. ORDERINTEGRATIONID stays null because no integrated
                // order exists yet. The link is made later through LOCALORDERID or EXTERNALID.
                var orderShipping = new OrderShipping
                {
                    EXTERNALID = orderId.ToString(),
                    LOCALORDERID = localOrderId,
                    ORDERINTEGRATIONID = null,
                    PROVIDERORIGIN = 10,
                    SUBPROVIDERID = (short)openDeliveryProvider,
                    VALUE = formaPagamento?.valorEntrega ?? formaPagamento?.valor,
                    TRACKINGURL = trackingUrl,
                    METHOD = formaPagamento?.metodo,
                    BRAND = formaPagamento?.bandeira,
                    LOCALUSERID = localUserId,
                    INSERTEDAT = DateTime.Now
                };

                _orderShippingRepositorio.Insert(orderShipping);

                return new RetornoSolicitacaoDeliveryModel
                {
                    ExternalOrderId = orderId.ToString(),
                    UrlRastreio = trackingUrl
                };
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    _logger.WriteError(ex, $"Erro Open Delivery - {nameof(SolicitarEntregadorAsync)} [{openDeliveryProvider}]. {ex.Message}", logContext: _logContext);
                    _logger.WriteException(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Age after which a missing delivery detail is no longer retried. Events older than 24
        /// hours are confirmed and skipped instead of failing again.
        /// </summary>
        private static readonly TimeSpan JanelaDesistenciaDetalhesEntrega = TimeSpan.FromHours(24);

        /// <summary>
        /// Cancels the courier for a local order using the provider id stored on its
        /// OrderIntegration. It then marks the local shipping as deleted. It returns true or
        /// throws, never false.
        /// </summary>
        public async Task<bool> CancelarEntregadorAsync(OpenDeliveryOriginProvider openDeliveryProvider, int localOrderId)
        {
            try
            {
                var config = _openDeliveryAuthService.GetConfig((short)openDeliveryProvider);
                var token = await _openDeliveryAuthService.GetTokenAsync(config);

                OrderIntegration orderIntegration = _orderIntegrationRepositorio.SelectPorPedido(localOrderId);

                if (orderIntegration == null)
                    throw new Exception("OrderIntegration não encontrado.");

                var cancelDelivery = new CancelDeliveryRequest
                {
                    reason = CancelReasonEnum.OTHER,
                    action = DeliveryActionEnum.CANCEL_DELIVERY
                };

                // ORIGINALID must be a GUID string, and Guid.Parse throws a FormatException
                // otherwise, which is logged and rethrown below.
                var result = await _openDeliveryLogisticsApi.CancelDeliveryAsync(
                    openDeliveryProvider,
                    token,
                    Guid.Parse(orderIntegration.ORIGINALID),
                    cancelDelivery);

                var response = result.Content.DeserializeToObject<CancelDeliveryResponse>();
                // When the error body deserializes, the provider's own status and title are
                // reported. Otherwise the HTTP status and raw content are.
                if (!result.Success || response == null)
                    throw new Exception(response != null
                        ? $"StatusCode: {response.status}. Message: {response.title}"
                        : $"StatusCode: {result.StatusCode}. Message: {result.Content}");

                // This lookup happens after the remote cancel succeeded, so a missing shipping row
                // throws even though the provider side is already cancelled.
                var orderShipping = _orderShippingRepositorio.SelectPorPedido(localOrderId);
                if (orderShipping == null)
                    throw new Exception($"OrderShipping não encontrado");

                // This is a soft delete. Event processing filters on DELETEDAT == null, so events
                // for a cancelled shipping no longer match it.
                orderShipping.DELETEDAT = DateTime.Now;
                _orderShippingRepositorio.Update(orderShipping);

                return true;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    _logger.WriteError(ex, $"Erro Open Delivery - {nameof(CancelarEntregadorAsync)} [{openDeliveryProvider}]. {ex.Message}", logContext: _logContext);
                    _logger.WriteException(ex);
                }
                throw;
            }
        }

        /// <summary>
        /// Fills the fields shared by quote and booking requests, overwriting any values already
        /// set on them. Pickup comes from the store configuration. Delivery comes from the order's
        /// DELIVERY row, with coordinates taken from the linked ENDERECO when CODIGOENDERECO is set
        /// and 0 otherwise. Empty complements become "N/A", and an empty reference becomes null.
        /// </summary>
        private void InicializarBaseDelivery(BaseDelivery delivery, string merchantId, PEDIDOS pedido, DELIVERY pedidoDelivery)
        {
            var config = _configRepositorio.Get();

            ENDERECO deliveryAddress = null;
            if (pedidoDelivery.CODIGOENDERECO.HasValue)
            {
                deliveryAddress = _enderecoRepositorio.Select(pedidoDelivery.CODIGOENDERECO.Value);
            }

            delivery.merchant = new Models.Merchant
            {
                id = merchantId,
                name = config.NOMEESTABELECIMENTO
            };
            delivery.pickupAddress = new Models.Address
            {
                country = "BR",
                state = config.UF,
                city = config.CIDADE,
                district = config.BAIRRO,
                street = config.ENDERECO,
                number = config.NUMERO,
                postalCode = config.CEP,
                complement = !string.IsNullOrEmpty(config.COMPLEMENTO) ? config.COMPLEMENTO : "N/A",
                latitude = config.LAT.GetValueOrDefault(),
                longitude = config.LON.GetValueOrDefault()
            };
            delivery.returnToMerchant = false;
            delivery.canCombine = false;
            delivery.deliveryAddress = new Models.Address
            {
                country = "BR",
                state = pedidoDelivery.UF,
                city = pedidoDelivery.CIDADE,
                district = pedidoDelivery.BAIRRO,
                street = pedidoDelivery.ENDERECO,
                number = pedidoDelivery.NUMERO,
                postalCode = pedidoDelivery.CEP,
                complement = !string.IsNullOrEmpty(pedidoDelivery.COMPLEMENTO) ? pedidoDelivery.COMPLEMENTO : "N/A",
                reference = !string.IsNullOrEmpty(pedidoDelivery.REFERENCIA) ? pedidoDelivery.REFERENCIA : null,
                latitude = deliveryAddress?.LAT ?? 0,
                longitude = deliveryAddress?.LON ?? 0,
                instructions = pedidoDelivery.OBSERVACAO
            };
            delivery.vehicle = new VehicleRequest
            {
                type = new List<VehicleTypeEnum>
                {
                    VehicleTypeEnum.MOTORBIKE_BAG,
                    VehicleTypeEnum.MOTORBIKE_BOX
                },
                container = ContainerTypeEnum.NORMAL
            };
            // Limits are in minutes: pickup 60 and delivery 120, counted from the local time at
            // which the request is built.
            delivery.limitTimes = new LimitTimes
            {
                pickupLimit = (int)TimeSpan.FromHours(1).TotalMinutes,
                deliveryLimit = (int)TimeSpan.FromHours(2).TotalMinutes,
                orderCreatedAt = DateTime.Now
            };
            delivery.totalOrderPrice = new Price()
            {
                currency = "BRL",
                value = pedido.VALORTOTAL.GetValueOrDefault()
            };
            delivery.orderDeliveryFee = new Price()
            {
                currency = "BRL",
                value = pedido.VALORENTREGA
            };
            delivery.totalWeight = 0;
        }

        /// <summary>
        /// Rejects a hub response that is null, unauthorized or has empty content. Other
        /// non-success statuses with content pass through to the caller's own checks.
        /// </summary>
        private void ValidarResponse(SendResult response)
        {
            if (response == null)
                throw new RuleValidationException("Não foi possível obter uma resposta válida dos eventos disponíveis.");

            if (response.StatusCode == HttpCodes.Unauthorized401)
                throw new RuleValidationException("Não autorizado.");

            if (string.IsNullOrEmpty(response.Content))
                throw new RuleValidationException("Não foi possível processar o evento.");
        }

        /// <summary>
        /// Polls the integration hub for events of the configured merchant and keeps only those
        /// whose sourceID equals the provider's numeric value as a decimal string. It processes
        /// them oldest first by createdAt. It returns one EventoModel per processed event,
        /// including failed ones, and returns an empty list when the hub has no events.
        /// </summary>
        public async Task<ListResponse<EventoModel>> ReceberEventosAsync(OpenDeliveryOriginProvider? openDeliveryProvider)
        {
            try
            {
                if (!openDeliveryProvider.HasValue)
                    throw new Exception("Open Delivery Provider não informado.");

                var config = _openDeliveryAuthService.GetConfig((short)openDeliveryProvider.Value);

                var response = await _orderIntegrationApiService.GetEventsAsync(new GetEventsParam { ProviderID = providerId, MerchantID = config.MerchantId });
                ValidarResponse(response);

                // The hub content is deserialized as a list of events. A failed result raises its
                // ReasonPhrase, which is logged and rethrown.
                var result = new ListRequestResult<NewEventsResponse>(response.Content.DeserializeToObject<List<NewEventsResponse>>(false));

                if (!result.IsSuccess())
                    throw new Exception(result.ReasonPhrase);

                var responseProcess = new ListResponse<NewEventsResponse>(result.Items);
                if (responseProcess == null)
                    throw new ResponseException("Não foi possível verificar os eventos.");

                if (!responseProcess.Success)
                    throw new ResponseException("Ocorreu um erro ao verificar os eventos.");

                var eventos = new List<EventoModel>();
                if (responseProcess.Model?.Any() == true)
                {
                    // Apenas processa eventos cujo sourceID corresponde ao provedor informado.
                    var responseEvents = responseProcess.Model?
                        .Where(x => x.sourceID == ((short)openDeliveryProvider.Value).ToString())
                        .OrderBy(x => x.createdAt)
                        .ToList();
                    eventos = await ProcessarEventosInternalAsync(responseEvents);
                }

                return new ListResponse<EventoModel>(eventos);
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    _logger.WriteError(ex, $"Erro Open Delivery - {nameof(ReceberEventosAsync)} [{openDeliveryProvider}]. {ex.Message}", logContext: _logContext);
                    _logger.WriteException(ex);
                }
                throw;
            }
        }

        /// <summary>
        /// Handles events one by one, so a failing event becomes an error EventoModel without
        /// stopping the rest. For ACCEPTED or REJECTED events it refreshes the matching shipping's
        /// tracking URL and imports the delivery as an integrated order when none exists yet. Each
        /// event that completes is tracked and confirmed on the hub.
        /// </summary>
        private async Task<List<EventoModel>> ProcessarEventosInternalAsync(List<NewEventsResponse> newEventsResponses)
        {
            var result = new List<EventoModel>();

            foreach (var newEvent in newEventsResponses)
            {
                // The status is converted before the try so the catch block can reuse it when
                // building the error result.
                var statusIntegracao = newEvent.fullCode.ConverterStatus();

                try
                {
                    if (newEvent.fullCode == "ACCEPTED" || newEvent.fullCode == "REJECTED")
                    {
                        // Only a live shipping whose EXTERNALID equals the event's orderId
                        // matches. Events for deliveries this service did not book, or whose
                        // shipping was cancelled, skip straight to tracking and confirmation.
                        var orderShipping = _orderShippingRepositorio.SelectFirstOrDeFault(x => x.EXTERNALID == newEvent.orderId && x.DELETEDAT == null);
                        if (orderShipping != null)
                        {
                            var config = _openDeliveryAuthService.GetConfig(newEvent.sourceID.ToInt16());
                            var token = await _openDeliveryAuthService.GetTokenAsync(config);

                            SendResult response = null;
                            Exception exception = null;
                            try
                            {
                                // The exception is kept rather than thrown so the code below can
                                // decide, from the event's age, whether to retry or give up.
                                response = await _openDeliveryLogisticsApi.DeliveryDetailsAsync((OpenDeliveryOriginProvider)newEvent.sourceID.ToInt16(), token, Guid.Parse(newEvent.orderId));
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                            }

                            var orderDetails = response?.Success == true
                                ? response.Content.DeserializeToObject<DeliveryDetailsResponse>(false)
                                : null;

                            if (string.IsNullOrEmpty(orderDetails?.orderId))
                            {
                                // Three cases end the retry. 404 or 410 means the details are gone
                                // for good. A successful response without an orderId cannot be
                                // imported. An event older than the 24-hour window is dropped. Any
                                // other failure, such as a timeout or a 500 on a recent event, is
                                // thrown so the event is reported as an error and not confirmed.
                                bool detalhesAusentesDefinitivo = response != null && !response.Success &&
                                    (response.StatusCode == HttpCodes.NotFound404 || (int)response.StatusCode == 410);
                                bool detalhesSucesso = response?.Success == true;
                                bool podeDesistirProvisorio = CalcularIdadeEvento(newEvent.createdAt) > JanelaDesistenciaDetalhesEntrega;

                                if (!detalhesAusentesDefinitivo && !detalhesSucesso && !podeDesistirProvisorio)
                                {
                                    if (exception != null)
                                        throw exception;

                                    throw new Exception(response?.Content);
                                }

                                // Giving up only logs an alert. Execution then continues to
                                // tracking and confirmation, so the event is acknowledged without
                                // importing the order.
                                _logger?.WriteAlert(
                                    $"Detalhes da entrega indisponíveis para o pedido {newEvent.orderId} (evento {newEvent.id}). " +
                                    $"Pedido não será importado. StatusCode: {response?.StatusCode} - Json: {response?.Content ?? exception?.Message}");
                            }
                            else
                            {
                                // A null provider URL is stored as an empty string.
                                orderShipping.TRACKINGURL = orderDetails.externalTrackingURL ?? string.Empty;
                                _orderShippingRepositorio.Update(orderShipping);

                                // An integrated order is looked up by local order id or by the
                                // same external GUID, so a repeated ACCEPTED or REJECTED event for
                                // one delivery does not import it twice.
                                var existingOrderIntegration = _orderIntegrationRepositorio.SelectFirstOrDeFault(x =>
                                    (x.LOCALLINK.LOCALORDERID == orderShipping.LOCALORDERID) ||
                                    (x.ORIGINALID == orderShipping.EXTERNALID));

                                if (existingOrderIntegration == null)
                                {
                                    var pedidoConsumer = ConverterPedidoOpenDeliveyEmPedidoConsumer(orderDetails);
                                    CriarPedido(orderDetails, pedidoConsumer, new CriarPedidoParam { ProviderID = 10, EventID = newEvent.id });
                                }
                            }
                        }
                    }

                    // The tracking entry is created before the hub confirmation. If confirmation
                    // then throws, the catch reports the event as failed even though tracking was
                    // already recorded. The flag is true only for CONFIRMED or INPROGRESS.
                    var trackingCode = _orderDataService.CriarEventoTracking(newEvent, statusIntegracao, statusIntegracao == StatusOrderIntegration.CONFIRMED || statusIntegracao == StatusOrderIntegration.INPROGRESS);
                    await ConfirmarEventoAsync(newEvent);
                    var eventoModel = newEvent.Criar(10, statusIntegracao, trackingCode);
                    result.Add(eventoModel);
                }
                catch (Exception ex)
                {
                    // Failures still produce a result entry carrying the exception, so callers see
                    // every filtered event in the output.
                    var eventResponse = newEvent.Criar(10, statusIntegracao, ex);
                    result.Add(eventResponse);
                }
            }

            return result;
        }

        /// <summary>
        /// Compares against UtcNow only for UTC timestamps. Local and Unspecified kinds are
        /// measured against local time. Example: an event created 30 hours ago gives an age above
        /// the 24-hour window.
        /// </summary>
        private static TimeSpan CalcularIdadeEvento(DateTime createdAt) =>
            (createdAt.Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now) - createdAt;

        /// <summary>
        /// Returns true or throws. The ProviderID comes from the base service, and the merchant and
        /// event ids come from the event itself.
        /// </summary>
        private async Task<bool> ConfirmarEventoAsync(NewEventsResponse newEvent)
        {
            try
            {
                var response = await _orderIntegrationApiService.ConfirmEventAsync(new ConfirmEventParam { ProviderID = providerId, MerchantID = newEvent.merchantId, EventID = newEvent.id });
                ValidarResponse(response);
                return true;
            }
            catch (Exception ex)
            {
                _logger?.WriteError(ex, $"Erro Open Delivery - {nameof(ConfirmarEventoAsync)}. {ex.Message}", logContext: _logContext);
                _logger?.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds and inserts a pending, imported OrderIntegration with one PENDING event and a
        /// JSON record holding both the provider's delivery details and the converted local order.
        /// It returns the id read after the insert.
        /// </summary>
        public int? CriarPedido(DeliveryDetailsResponse pedidoOpenDelivery, PedidoModel pedidoConsumer, CriarPedidoParam param)
        {
            try
            {
                var orderIntegration = new OrderIntegration
                {
                    ORIGINALID = pedidoOpenDelivery.orderId,
                    PROVIDERORIGIN = param.ProviderID,
                    INTEGRATIONEVENTID = param.EventID,
                    STATUSORDER = StatusOrderIntegration.PENDING,
                    ISINTEGRATED = false,
                    ISIMPORTED = true,
                    INSERTEDAT = DateTime.Now,
                    ISSHIPPABLE = false,
                    DISPLAYID = pedidoOpenDelivery.orderDisplayId,
                    STATUSITEMS = StatusItemsOrderIntegration.NONE,
                };
                // MERCHANTID is assigned only when the provider sent one, leaving the entity's own
                // default otherwise.
                if (pedidoOpenDelivery.merchant?.id != null)
                {
                    orderIntegration.MERCHANTID = pedidoOpenDelivery.merchant?.id;
                }
                orderIntegration.EVENTS.Add(new OrderIntegrationEvents
                {
                    ORDERINTEGRATIONID = orderIntegration.ID,
                    ORDEREVENTID = param.EventID,
                    STATUSORDER = StatusOrderIntegration.PENDING,
                    DETAILS = "",
                    INSERTEDAT = DateTime.Now
                });
                orderIntegration.JSON = new OrderIntegrationJson
                {
                    ORDERINTEGRATIONID = orderIntegration.ID,
                    ORIGINALJSON = pedidoOpenDelivery.SerializeToString(false),
                    PROCESSEDJSON = pedidoConsumer.SerializeToString(false),
                    INSERTEDAT = DateTime.Now
                };
                _orderIntegrationRepositorio.Insert(orderIntegration);

                return orderIntegration.ID;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    _logger.WriteException(ex);
                }
                throw;
            }
        }

        /// <summary>
        /// Maps provider delivery details to a local delivery-type PedidoModel. Fields that the
        /// provider does not supply are set to empty strings or null. CreatedAt uses the first
        /// event's datetime, falling back to now.
        /// </summary>
        public PedidoModel ConverterPedidoOpenDeliveyEmPedidoConsumer(DeliveryDetailsResponse orderDetails)
        {
            try
            {
                var pedido = new PedidoModel
                {
                    Origin = 10,
                    ExternalId = orderDetails.orderId,
                    DisplayId = orderDetails.orderDisplayId,
                    CreatedAt = orderDetails.events?.FirstOrDefault()?.datetime ?? DateTime.Now,
                    ImportedAt = DateTime.Now,
                    PreparationStartDateTime = null,
                    ExtraInfo = "",
                    CustomerObservations = "",
                    OrderType = OrderType.Delivery,
                    DeliveryDetails = new Domain.Models.Delivery
                    {
                        Mode = "DELIVERY",
                        Description = "",
                        PickupCode = "",
                        DeliveredBy = "OpenDelivery",
                        DeliveryDateTime = orderDetails?.times?.deliveryEtaDate,
                        Observations = "",
                    },
                    Merchant = new Domain.Models.Merchant
                    {
                        Id = orderDetails.merchant?.id,
                        Name = orderDetails.merchant?.name
                    },
                    Customer = new Domain.Models.Customer
                    {
                        ExternalId = "",
                        LocalId = null,
                        DocumentType = "CPF",
                        DocumentNumber = "",
                        Name = orderDetails.customerName,
                        OrdersCountOnMerchant = null,
                        Segmentation = "",
                    },
                    Total = new Domain.Models.Total
                    {
                        DeliveryFee = orderDetails.deliveryPrice?.price?.value
                    }
                };
                return pedido;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    _logger.WriteError(ex, "Json original: " + orderDetails.SerializeToString(false));
                }
                throw;
            }
        }

        /// <summary>
        /// Updates an integrated order's status through the order data service. Unlike the other
        /// methods, failures are returned as an ExecutionResponse carrying the exception instead of
        /// being rethrown.
        /// </summary>
        public async Task<IExecutionResponse> AlterarStatusPedidoAsync(int orderIntegrationID, OrderStatusChangeParam param)
        {
            try
            {
                var orderIntegration = _orderIntegrationRepositorio.Select(orderIntegrationID);
                if (orderIntegration == null)
                    throw new IntegrationApiException(null, null, $"Pedido integrado não localizado: {orderIntegrationID}.", true, null, false);

                // A false result from the data service is turned into an exception, so it ends up
                // in the same error response as a missing order.
                if (!_orderDataService.AtualizarStatus(orderIntegration.ID, param))
                {
                    throw new Exception($"Não foi possível atualizar o status do pedido integrado: {orderIntegration.ID}.");
                }

                return await Task.FromResult(new ExecutionResponse());
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
        #endregion
    }
}
