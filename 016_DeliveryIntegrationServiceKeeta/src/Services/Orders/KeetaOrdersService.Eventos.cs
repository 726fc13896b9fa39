/*
 * Turns Keeta polling events into local order work, deduplicating each order creation and
 * acknowledging each event only once it has been handled. ProcessarEventosInternalAsync walks the
 * events in the order given and routes each one by its converted status. A Sucesso status goes to
 * ProcessarEventoPlacedAsync, which creates the order through CriarNovoPedidoInternalAsync only
 * when no integration row exists for its orderId. Every other handled status goes to
 * ProcessarEventoOutroAsync, which forwards the change to AlterarStatusPedidoAsync. Each step
 * fetches its own access token from the authentication service.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Keeta;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Domain.Models.Responses;
using DeliveryIntegration.Infra.CrossCutting.Extensions;
using DeliveryIntegration.Service.OpenDelivery.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeliveryIntegration.Service.Keeta.Services.Orders.Models;
using AuthContext = DeliveryIntegration.Service.Keeta.Services.Orders.Models.AuthContext;

namespace DeliveryIntegration.Service.Keeta.Services.Orders
{
    public partial class KeetaOrdersService
    {
        /// <summary>
        /// Builds a local order from the Keeta delivery details for codPedidoOnline and returns the
        /// internal id that CriarPedido produces. Any failure is rethrown to the caller,
        /// ProcessarEventoPlacedAsync, which turns it into a failed response.
        /// </summary>
        private async Task<Int32?> CriarNovoPedidoInternalAsync(string codPedidoOnline)
        {
            SendResult resp = null;

            try
            {
                AppSettingsModel appSettings = _appSettingsService.Ler((short)EventSource.Keeta);
                KeetaConfig keetaConfig = appSettings.KeetaConfig;

                SingleResponse<string> sr = await _authService.GetAccessTokenAsync();
                sr.ThrowWhenFalse();

                string token = sr.Model;

                AuthContext authContext = new AuthContext
                {
                    AuthorizationToken = token,
                    PollingMerchants = keetaConfig.MerchantId,
                };

                resp = await _keetaOrdersApi.DeliveryDetailsAsync(authContext, codPedidoOnline);

                // A null, unsuccessful or empty reply stops the flow here, before deserialization,
                // so CriarPedido is never reached with missing data.
                if (resp == null || !resp.Success || string.IsNullOrEmpty(resp.Content))
                    throw new Exception("Não foi possível acessar os detalhes do pedido.");

                // Property names are matched case-insensitively, so a JSON key such as "orderId"
                // still fills a property with different casing on OrderDetail.
                var pedidodetailcontent = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                OrderDetail pedidonline = System.Text.Json.JsonSerializer.Deserialize<OrderDetail>(resp.Content, pedidodetailcontent);

                PedidoModel pedidoConsumer = _openDeliveryDataService.ConverterPedidoOpenDeliveryEmPedidoConsumer(OrderOriginProvider.Keeta, pedidonline);

                // ToUpper makes the comparison case-insensitive, so "merchant" and "Merchant" also
                // trigger decryption. A null at any level of the chain yields null, so that order
                // skips decryption.
                if (pedidoConsumer?.DeliveryDetails?.DeliveredBy?.ToUpper() == "MERCHANT")
                {
                    // The returned IExecutionResponse is not inspected. If decryption fails, the
                    // order is still created with its fields as they were received.
                    await DecriptografarAsync(pedidoConsumer);
                }

                CriarPedidoParam pedidosparam = new CriarPedidoParam
                {
                    ProviderID = (short)EventSource.Keeta,
                    EventID = null,
                };

                // EventID is left null. The order is linked to Keeta only through ProviderID.
                return _openDeliveryDataService.CriarPedido(pedidonline, pedidoConsumer, pedidosparam);
            }
            catch (Exception)
            {
                // Logs the raw Keeta reply before rethrowing. It is null when the failure happened
                // before DeliveryDetailsAsync returned.
                _logger?.WriteInfo(resp?.Content);
                throw;
            }
        }

        /// <summary>
        /// Handles a placed-order event. Errors come back as a failed SingleResponse instead of
        /// being thrown, so one bad event does not stop the loop.
        /// </summary>
        private async Task<SingleResponse<EventoModel>> ProcessarEventoPlacedAsync(NewEventsResponse evento)
        {
            try
            {
                EventoModel eventomodel = null;
                SingleResponse<EventoModel> singleResponse = null;

                // This lookup by provider and original id deduplicates orders. A repeated placed
                // event for an existing order creates nothing.
                if (_orderIntegrationRepositorio.SelectPorOriginalId((short)EventSource.Keeta, evento.orderId) == null)
                {
                    var codInternoPedidoCriado = await CriarNovoPedidoInternalAsync(evento.orderId);
                    
                    eventomodel = evento.Criar((short)EventSource.Keeta, StatusOrderIntegration.Sucesso, codInternoPedidoCriado);
                }

                // When the order already existed, eventomodel is still null here, so the response
                // wraps a null model.
                singleResponse = new SingleResponse<EventoModel>(eventomodel);
              
                return singleResponse;
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                return new SingleResponse<EventoModel>(ex);
            }
        }

        private async Task<SingleResponse<EventoModel>> ProcessarEventoOutroAsync(NewEventsResponse evento, StatusOrderIntegration status)
        {
            try
            {
                EventoModel eventomodel = null;

                var order = _orderIntegrationRepositorio.SelectPorOriginalId((short)EventSource.Keeta, evento.orderId);

                // Events for unknown orders succeed with a null model. A failed
                // AlterarStatusPedidoAsync makes the event fail, so it is not acknowledged.
                if (order != null)
                {
                    OrderStatusChangeParam param = new OrderStatusChangeParam(status);

                    // ThrowWhenFalse turns a failed status change into an exception, which the
                    // catch below converts into a failed response.
                    var resultadoStatus = await AlterarStatusPedidoAsync(order.ID, param);
                    resultadoStatus.ThrowWhenFalse();

                    eventomodel = evento.Criar((short)EventSource.Keeta, status, order.ID);
                }

                return new SingleResponse<EventoModel>(eventomodel);
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                return new SingleResponse<EventoModel>(ex);

            }
        }

        /// <summary>
        /// Processes the events sequentially and returns the models of those that were handled and
        /// acknowledged. A failure when fetching the token, or a RuleValidationException after a
        /// refresh, escapes this method.
        /// </summary>
        private async Task<List<EventoModel>> ProcessarEventosInternalAsync(List<NewEventsResponse> events)
        {
            List<EventoModel> eventosSucesso = new List<EventoModel>();

            // Obter credenciais
            AppSettingsModel appSettings = _appSettingsService.Ler((short)EventSource.Keeta);
            KeetaConfig keetaConfig = appSettings.KeetaConfig;

            SingleResponse<string> srToken = await _authService.GetAccessTokenAsync();
            srToken.ThrowWhenFalse();

            string token = srToken.Model;

            // This single AuthContext is built once and reused for every acknowledgement in the
            // loop.
            AuthContext auth = new AuthContext
            {
                AuthorizationToken = token,
                PollingMerchants = keetaConfig.MerchantId
            };

            foreach (var e in events)
            {
                // fullCode carries the Keeta event type, because ObterEventosInternalAsync copies
                // eventType into both code and fullCode.
                StatusOrderIntegration status = e.fullCode.ConverterStatus();
                SingleResponse<EventoModel> r = null;

                // Ignorar eventos sem orderId, com orderId zerado ou com status ignorado

                if (!string.IsNullOrEmpty(e.orderId) && e.orderId != "0" && status != StatusOrderIntegration.Ignorado)
                {
                    if (status == StatusOrderIntegration.Sucesso)
                        r = await ProcessarEventoPlacedAsync(e);
                    else
                        r = await ProcessarEventoOutroAsync(e, status);

                    // A failed handler leaves the event unacknowledged and adds nothing to the
                    // result.
                    if (r?.Success == true)
                    {
                        // Acknowledge do evento
                        SendResult ackResult = await _keetaOrdersApi.AcknowledgeEvent(auth, e);
                        
                        // A model is returned only when both the processing and the
                        // acknowledgement succeeded. It can be null for a placed event whose order
                        // already existed.
                        if (ackResult?.Success == true)
                        {
                            eventosSucesso.Add(r.Model);
                        }
                    }
                    else
                    {
                        // Verificar se é erro de token
                        if (r?.Exception is UnauthorizedAccessException)
                        {
                            // Fetches a fresh token after an unauthorized error. If the fetch
                            // fails, ThrowWhenFalse throws out of the loop, so the remaining
                            // events are not processed.
                            srToken = await _authService.GetAccessTokenAsync();
                            srToken.ThrowWhenFalse();

                            token = srToken.Model;

                            if (string.IsNullOrEmpty(token))
                                throw new global::Consumer.CommonObjects.RuleValidationException("Não foi possível obter o token OpenDelivery");
                        }
                    }
                }
                else
                {
                    _logger?.WriteAlert($"Evento ignorado: {e.id} - {e.fullCode} ({e.code})");
                    // Ignored events are still acknowledged. The acknowledgement result is not
                    // checked.
                    await _keetaOrdersApi.AcknowledgeEvent(auth, e);
                }
            }

            return eventosSucesso;
        }
    }
}
