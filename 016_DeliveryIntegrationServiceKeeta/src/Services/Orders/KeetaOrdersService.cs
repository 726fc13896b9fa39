/*
 * Implements the Keeta side of order integration: polling events, pushing status changes and
 * decrypting customer data. ReceberEventosAsync polls through ObterEventosInternalAsync, sorts the
 * events by createdAt, and passes them to ProcessarEventosInternalAsync. AlterarStatusPedidoAsync
 * first updates the local status and then calls Keeta. It turns error replies into an
 * IntegrationApiException enriched by ExtrairErroKeeta. DecriptografarAsync collects "ENC_" fields
 * from an order, decrypts them in one batch call, and writes the plaintext back. Public methods
 * catch exceptions and return failed responses, and each Keeta call builds its AuthContext from a
 * fresh token and the configured MerchantId.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces;
using DeliveryIntegration.Domain.Interfaces.Repositories;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Keeta;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Domain.Models.Responses;
using DeliveryIntegration.Infra.CrossCutting.Extensions;
using DeliveryIntegration.Infra.CrossCutting.ExtensionMethods;
using DeliveryIntegration.Service.Keeta.Services.Orders.Models;
using DeliveryIntegration.Service.OpenDelivery.Services;
using DeliveryIntegration.Service.OpenDelivery.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DeliveryIntegration.Infra.CrossCutting;
using DeliveryIntegration.Service.Keeta.Utils;
using DeliveryIntegration.Service.OpenDelivery.Models;
using DeliveryIntegration.Service.OpenDelivery.Models.Orders;
using AuthContext = DeliveryIntegration.Service.Keeta.Services.Orders.Models.AuthContext;

namespace DeliveryIntegration.Service.Keeta.Services.Orders
{
    public partial class KeetaOrdersService : OpenDelivery.Services.BaseService, IKeetaOrdersService
    {
        private readonly IAuthenticationService _authService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IKeetaOrdersApi _keetaOrdersApi;
        private readonly IOrderDataService _orderDataService;
        private readonly IOpenDeliveryDataService _openDeliveryDataService;

        private readonly IOrderIntegrationRepositorio _orderIntegrationRepositorio;

        // Códigos de retorno da Keeta tratados como integração concluída em alterações de status.
        private static readonly HashSet<int> CodigosAceitamIntegracaoKeeta = new HashSet<int>
        {
            422,
        };

        /// <summary>
        /// Every dependency is injected except the integration repository, which the constructor
        /// creates from the factory once and shares across all calls.
        /// </summary>
        public KeetaOrdersService(
            ILogger logger,
            IDHRepositoryFactory repFactory,
            IAuthenticationService authService,
            IAppSettingsService appSettingsService,
            IKeetaOrdersApi keetaOrdersApi,
            IOrderDataService orderDataService,
            IOpenDeliveryDataService openDeliveryDataService
        ) : base(logger, "KeetaOrdersService")
        {
            _authService = authService;
            _appSettingsService = appSettingsService;
            _keetaOrdersApi = keetaOrdersApi;
            _orderDataService = orderDataService;
            _openDeliveryDataService = openDeliveryDataService;

            _orderIntegrationRepositorio = repFactory.CreateOrderIntegrationRepositorio();
        }

        /// <summary>
        /// Fetches the pending Keeta events and maps them to NewEventsResponse. Any error,
        /// including a failed token fetch or an HTTP reply with no content, is logged and returned
        /// as a failed ListResponse.
        /// </summary>
        private async Task<ListResponse<NewEventsResponse>> ObterEventosInternalAsync()
        {
            try
            {
                #region "Obtem token de acesso"

                AppSettingsModel appSettings = _appSettingsService.Ler((short)EventSource.Keeta);
                KeetaConfig keetaConfig = appSettings.KeetaConfig;

                SingleResponse<string> sr = await _authService.GetAccessTokenAsync();
                sr.ThrowWhenFalse();

                string token = sr.Model;

                AuthContext authContext = new AuthContext
                {
                    AuthorizationToken = token,
                    PollingMerchants = keetaConfig?.MerchantId,
                };

                #endregion

                // The reply's Content is deserialized with no success check on the SendResult
                // itself. A body that is not a list throws, and that lands in the catch.
                List<EventResponse> eventsResponse = (await _keetaOrdersApi.GetEventsAsync(authContext)).Content.DeserializeToObject<List<EventResponse>>();

                // eventType is copied into both code and fullCode, and eventId becomes id. When
                // deserialization gives null, modelo is null and the response wraps a null list.
                List<NewEventsResponse> modelo = eventsResponse?.Select(e => new NewEventsResponse
                {
                    createdAt = e.createdAt,
                    orderId = e.orderId,
                    id = e.eventId,
                    sourceID = e.sourceAppId,
                    code = e.eventType,
                    fullCode = e.eventType,
                }).ToList();

                ListResponse<NewEventsResponse> result = new ListResponse<NewEventsResponse>(modelo)
                               ?? throw new ResponseException("Não foi possível verificar os eventos.");

                if (!result.Success)
                    throw new ResponseException("Ocorreu um erro ao verificar os eventos.");

                return result;
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                return new ListResponse<NewEventsResponse>(ex);
            }
        }

        /// <summary>
        /// Public entry point for a polling cycle. Only events that were processed and acknowledged
        /// end up in the returned list. A poll that yields no events returns an empty, successful
        /// list.
        /// </summary>
        public async Task<ListResponse<EventoModel>> ReceberEventosAsync()
        {
            try
            {
                List<EventoModel> modelo = new List<EventoModel>();

                ListResponse<NewEventsResponse> sr = await ObterEventosInternalAsync();
                // A failed poll is rethrown here and then converted by the catch, so no event is
                // processed in that cycle.
                sr.ThrowWhenFalse();

                if (sr.Model?.Any() == true)
                {
                    //Sequencia dos eventos é importante, então vamos ordenar pelo created_At antes de processar.
                    modelo = await ProcessarEventosInternalAsync(sr.Model.OrderBy(x => x.createdAt).ToList());
                }
                else
                {
                    _logger?.WriteAlert("Sem eventos");
                }

                return new ListResponse<EventoModel>(modelo);
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                return new ListResponse<EventoModel>(ex);
            }
        }

        /// <summary>
        /// Applies a status change to an integrated order. The local status is written first, and
        /// the change is then sent to Keeta only when the status maps to a URL. Every error,
        /// including the IntegrationApiException built below, is returned as a failed
        /// ExecutionResponse.
        /// </summary>
        public async Task<IExecutionResponse> AlterarStatusPedidoAsync(
            int orderIntegrationID, OrderStatusChangeParam param)
        {
            try
            {
                AppSettingsModel appSettings = _appSettingsService.Ler((short)EventSource.Keeta);
                KeetaConfig keetaConfig = appSettings.KeetaConfig;

                #region "Verificar se existe o pedido"

                OrderIntegration orderAux = _orderIntegrationRepositorio.Select(orderIntegrationID);

                if (orderAux == null)
                    throw new IntegrationApiException(
                        message: $"Pedido integrado não localizado: {orderIntegrationID}.");

                // Because the local update happens before the Keeta call, a later Keeta failure
                // leaves the local status changed while the caller still receives a failed
                // response.
                if (!_orderDataService.AtualizarStatus(orderAux.ID, param))
                    throw new Exception($"Não foi possível atualizar o status do pedido integrado: {orderAux.ID}.");

                #endregion

                ChangeStatusParam statusparam = new ChangeStatusParam
                {
                    Status = param.Status,
                    Url = UrlUtils.RetornaUrlStatus(param.Status),
                };

                // An empty URL means the status has no Keeta endpoint, so only the local update
                // happens and the method succeeds.
                if (!string.IsNullOrEmpty(statusparam.Url))
                {
                    // Para cancelamento, envia o ActionRequest com código e justificativa.
                    if (statusparam.Status == StatusOrderIntegration.CancelAplicado)
                    {
                        // Only CancelAplicado carries an action request. Code and Justification
                        // come from the caller, and the item lists are sent empty.
                        statusparam.ActionRequest = new OpenDelivery.Models.Orders.OrderActionRequest
                        {
                            Code = param.Code,
                            Reason = param.Justification,
                            Mode = "AUTO",
                            OutOfStockItems = new List<string>(),
                            InvalidItems = new List<string>()
                        };
                    }

                    // Enviar mudança de status para Keeta.
                    SingleResponse<string> sr = await _authService.GetAccessTokenAsync();
                    sr.ThrowWhenFalse();

                    string oAuth2Token = sr.Model;

                    AuthContext authContext = new AuthContext
                    {
                        AuthorizationToken = oAuth2Token,
                        PollingMerchants = keetaConfig.MerchantId
                    };

                    // The order is addressed on Keeta by ORIGINALID, not by the local ID.
                    SendResult _result = await _keetaOrdersApi.ChangeOrderStatusAsync(authContext, orderAux.ORIGINALID, statusparam);

                    // An empty body counts as failure even when the HTTP call itself succeeded.
                    if (_result == null || string.IsNullOrEmpty(_result.Content) || !_result.Success)
                    {
                        // Extrai código/mensagem do erro para enriquecer o log.
                        ExtrairErroKeeta(_result?.Content, out string errorCode, out string errorMessage);

                        string mensagem = $"Não foi possível enviar a atualização do status do pedido integrado: {orderAux.ID}.";
                        if (!string.IsNullOrEmpty(errorMessage))
                            mensagem = $"{mensagem} ({errorMessage})";

                        // Determina se o erro é permanente a partir do HTTP status code retornado.
                        bool permanente = IntegrationApiException.EhPermanente(_result?.StatusCode);

                        // Códigos aceitos como integração concluída marcam a exceção como sucesso idempotente.
                        bool aceitaIntegracao = _result?.StatusCode != null
                                                && CodigosAceitamIntegracaoKeeta.Contains(_result.StatusCode.Value);

                        throw new IntegrationApiException(
                            httpStatusCode: _result?.StatusCode,
                            errorCode: errorCode,
                            message: mensagem,
                            isPermanent: permanente,
                            statusApi: null,
                            idempotentSuccess: aceitaIntegracao);
                    }
                }

                // Also reached when no Keeta call was needed, because statusparam.Url was empty.
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        // Extrai o código e mensagem de erro do JSON retornado pela Keeta API.
        // Suporta os formatos CodeMessage { code, message } e UnsuccessResponse { status, title }.
        private static void ExtrairErroKeeta(string content, out string errorCode, out string errorMessage)
        {
            // Both outputs start as null, so an empty or non-JSON body leaves both null.
            errorCode = null;
            errorMessage = null;

            if (string.IsNullOrEmpty(content))
                return;

            try
            {
                var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                // Example: {"code":40001,"message":"x"} yields errorCode "40001" and errorMessage
                // "x". Code 0 with an empty message counts as not matching and falls through to
                // the second format.
                var codeMessage = JsonSerializer.Deserialize<CodeMessage>(content, opts);
                if (codeMessage != null && (codeMessage.Code != 0 || !string.IsNullOrEmpty(codeMessage.Message)))
                {
                    errorCode = codeMessage.Code.ToString();
                    errorMessage = codeMessage.Message;
                    return;
                }

                // Example: {"status":400,"title":"Bad"} yields "400" and "Bad". If neither format
                // matches, both outputs stay null.
                var unsuccess = JsonSerializer.Deserialize<UnsuccessResponse>(content, opts);
                if (unsuccess != null && (unsuccess.Status != 0 || !string.IsNullOrEmpty(unsuccess.Title)))
                {
                    errorCode = unsuccess.Status.ToString();
                    errorMessage = unsuccess.Title;
                }
            }
            catch
            {
                // conteúdo não é JSON estruturado — segue sem o detalhe.
            }
        }

        /// <summary>
        /// Replaces encrypted customer phone and address fields on pedidoConsumer in place. A null
        /// order returns a failed response without being thrown, and an order with no "ENC_" values
        /// returns success without calling Keeta.
        /// </summary>
        public async Task<IExecutionResponse> DecriptografarAsync(PedidoModel pedidoConsumer)
        {
            try
            {
                if (pedidoConsumer == null)
                    return new ExecutionResponse(new ArgumentNullException(nameof(pedidoConsumer)));

                // Coletar dados criptografados para descriptografar
                var encryptedData = new List<string>();
                // Maps each ciphertext to a setter for the field it came from. If two fields hold
                // the same ciphertext, the dictionary keeps only the last setter, so only that
                // field receives the plaintext, even though the ciphertext is sent twice.
                var fieldMapping = new Dictionary<string, Action<string>>();

                // Coletar campos criptografados do cliente
                if (!string.IsNullOrEmpty(pedidoConsumer.Customer?.Phone))
                {
                    string encryptedPhone = pedidoConsumer.Customer.Phone;
                    // Only values with the "ENC_" prefix are sent. Plain values are left
                    // untouched.
                    if (encryptedPhone.StartsWith("ENC_"))
                    {
                        encryptedData.Add(encryptedPhone);
                        fieldMapping[encryptedPhone] = (decryptedValue) => pedidoConsumer.Customer.Phone = decryptedValue;
                    }
                }

                // Coletar campos criptografados do endereço de entrega
                var address = pedidoConsumer.DeliveryDetails?.DeliveryAddress;
                // Each address field below follows the same pattern as the phone: non-empty,
                // "ENC_" prefix, then list entry plus setter.
                if (address != null)
                {
                    if (!string.IsNullOrEmpty(address.StreetName))
                    {
                        string encryptedStreet = address.StreetName;
                        if (encryptedStreet.StartsWith("ENC_"))
                        {
                            encryptedData.Add(encryptedStreet);
                            fieldMapping[encryptedStreet] = (decryptedValue) => address.StreetName = decryptedValue;
                        }
                    }

                    if (!string.IsNullOrEmpty(address.StreetNumber))
                    {
                        string encryptedStreetNumber = address.StreetNumber;
                        if (encryptedStreetNumber.StartsWith("ENC_"))
                        {
                            encryptedData.Add(encryptedStreetNumber);
                            fieldMapping[encryptedStreetNumber] = (decryptedValue) => address.StreetNumber = decryptedValue;
                        }
                    }

                    if (!string.IsNullOrEmpty(address.Complement))
                    {
                        string encryptedComplement = address.Complement;
                        if (encryptedComplement.StartsWith("ENC_"))
                        {
                            encryptedData.Add(encryptedComplement);
                            fieldMapping[encryptedComplement] = (decryptedValue) => address.Complement = decryptedValue;
                        }
                    }

                    if (!string.IsNullOrEmpty(address.Neighborhood))
                    {
                        string encryptedNeighborhood = address.Neighborhood;
                        if (encryptedNeighborhood.StartsWith("ENC_"))
                        {
                            encryptedData.Add(encryptedNeighborhood);
                            fieldMapping[encryptedNeighborhood] = (decryptedValue) => address.Neighborhood = decryptedValue;
                        }
                    }

                    if (!string.IsNullOrEmpty(address.City))
                    {
                        string encryptedCity = address.City;
                        if (encryptedCity.StartsWith("ENC_"))
                        {
                            encryptedData.Add(encryptedCity);
                            fieldMapping[encryptedCity] = (decryptedValue) => address.City = decryptedValue;
                        }
                    }

                    if (!string.IsNullOrEmpty(address.State))
                    {
                        string encryptedState = address.State;
                        if (encryptedState.StartsWith("ENC_"))
                        {
                            encryptedData.Add(encryptedState);
                            fieldMapping[encryptedState] = (decryptedValue) => address.State = decryptedValue;
                        }
                    }
                }

                // Se não há dados para descriptografar, retornar sucesso
                if (encryptedData.Count == 0)
                    return new ExecutionResponse();

                // Obter configurações e token de autenticação
                AppSettingsModel appSettings = _appSettingsService.Ler((short)EventSource.Keeta);
                KeetaConfig keetaConfig = appSettings.KeetaConfig;

                var tokenResponse = await _authService.GetAccessTokenAsync();
                tokenResponse.ThrowWhenFalse();

                AuthContext authContext = new AuthContext
                {
                    AuthorizationToken = tokenResponse.Model,
                    PollingMerchants = keetaConfig.MerchantId
                };

                // Chamar API de descriptografia em lote
                SendResult result = await _keetaOrdersApi.BatchDecrypt(authContext, encryptedData);

                // A failed batch call changes no field, because the setters run only after a
                // successful reply.
                if (result == null || string.IsNullOrEmpty(result.Content) || !result.Success)
                {
                    throw new Exception($"Não foi possível decriptografar os dados do pedido: {pedidoConsumer.ExternalId}");
                }

                // Processar resposta de descriptografia
                var decryptionResult = JsonSerializer.Deserialize<BatchDecryptResult>(result.Content, new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                });

                // Aplicar valores descriptografados aos campos correspondentes
                foreach (var decryptedItem in decryptionResult.PlainInfos)
                {
                    // Items with a non-zero ErrorCode or an empty plaintext are skipped, so those
                    // fields keep their encrypted value.
                    if (decryptedItem.ErrorCode == 0 && !string.IsNullOrEmpty(decryptedItem.PlainText))
                    {
                        // The match goes back through the returned CipherText. An item whose
                        // ciphertext was not in the request is ignored.
                        if (fieldMapping.TryGetValue(decryptedItem.CipherText, out Action<string> updateAction))
                        {
                            updateAction(decryptedItem.PlainText);
                        }
                    }
                }

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Returns a new fixed list of 11 cancellation reasons, with codes from 1010 to 1110 in
        /// steps of 10, each with a Portuguese description and an English identifier.
        /// </summary>
        public List<CancellationType> ListaCodigosCancelamentos()
        {
            return
            [
                new CancellationType(1010, "Problemas sistêmicos", "SYSTEMIC_ISSUES"),
                new CancellationType(1020, "Pedido duplicado", "DUPLICATE_APPLICATION"),
                new CancellationType(1030, "Item indisponível", "UNAVAILABLE_ITEM"),
                new CancellationType(1040, "Restaurante sem entregador disponível", "RESTAURANT_WITHOUT_DELIVERY_PERSON"),
                new CancellationType(1050, "Cardápio desatualizado", "OUTDATED_MENU"),
                new CancellationType(1060, "Pedido fora da área de entrega", "ORDER_OUTSIDE_THE_DELIVERY_AREA"),
                new CancellationType(1070, "Cliente bloqueado", "BLOCKED_CUSTOMER"),
                new CancellationType(1080, "Fora do horário de entrega", "OUTSIDE_DELIVERY_HOURS"),
                new CancellationType(1090, "Dificuldades internas do restaurante", "INTERNAL_DIFFICULTIES_OF_THE_RESTAURANT"),
                new CancellationType(1100, "Área de risco", "RISK_AREA"),
                new CancellationType(1110, "Problemas na entrega", "DELIVERY_PROBLEM")
            ];
        }
    }
}
