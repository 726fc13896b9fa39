/*
 * Creates, checks and cancels Pix payments through a payment hub client, authenticating each call
 * with a user token from configuration plus the application token. Inicializar must run first: it
 * builds the hub client and configuration service and resolves the provider name that
 * GerarPagamento requires. DefinicoesPagtoPix is shared state the caller fills before
 * GerarPagamento, which reads amount, order and customer from it and writes back payment id,
 * status and authorization code; VerificarStatus and CancelarPagamento update it again when the
 * hub reports the payment confirmed or cancelled. Failures are logged when a Logger is set and
 * returned inside a SingleResponse instead of being thrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Consumer.CommonObjects.Responses;
using Consumer.PaymentHub.Provider;
using Consumer.PaymentHub.Provider.Models;
using Consumer.PaymentHub.Provider.Models.Requests;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PixOnlineModels;
using Consumer.Services.Pagamento;
using Consumer.Services.PaymentHub;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

using CALVONO.Common;

namespace Consumer.Services.V20.Financas
{
    public class PixOnlineService : ServiceUnit, IPixOnlineService
    {
        /// <summary>
        /// Stays empty until Inicializar resolves it; GerarPagamento rejects an empty name, and
        /// every returned model reports it as Provedor.
        /// </summary>
        private string _providerName = string.Empty;
        /// <summary>
        /// Type filter sent together with the provider name when listing the user's payment
        /// methods.
        /// </summary>
        private const string PAYMENT_METHOD_TYPE = "pix";
        private IPaymentHubClient _paymentHubClient;
        private IConfiguracaoService _srvConfig;

        /// <summary>
        /// Must be set before any operation runs, since all three read CodigoPedido from it;
        /// GerarPagamento also needs ValorPix, Nome, Email and CnpjOuCpf.
        /// </summary>
        public DefinicoesPagamentoPix DefinicoesPagtoPix { get; set; }
        public override void Inicializar()
        {
            base.Inicializar();
            _paymentHubClient = PaymentHubClient.CreateClient(PaymentHubApiConfig.GetApiUrl());
            _srvConfig = ConfiguracaoFlyweight.CreateConfiguracaoService();
            // The provider name is resolved from the configured Pix provider, token and key
            // fields, all read from the Pix configuration.
            PixConfig cfg = ConfiguracaoFlyweight.GetPixConfig(false);
            _providerName = PixProviderResolver.Resolver(cfg.PixOnlineProvedor, cfg.TokenPixIugu, cfg.ChavePixConsumer);
        }

        public string GetUserPaymentHubToken()
        {
            // Returns the Model of the PaymentHubUserToken parameter; each operation calls this
            // anew, and a null or empty result is reported as a missing token.
            return _srvConfig.Selecionar<string>(ParametrosEnum.PaymentHubUserToken).Model;
        }

        public async Task<SingleResponse<TransacaoPagamentoPix>> GerarPagamento()
        {
            try
            {
                string userToken = GetUserPaymentHubToken();
                // The token is read before this check, so a missing provider is the error reported
                // even when the token is also missing.
                if (string.IsNullOrEmpty(_providerName))
                    throw new Exception("Provedor de Pagamentos não configurado.");

                if (string.IsNullOrEmpty(userToken))
                    throw new Exception("Token não informado!");

                // busca o ID do método de pagamento
                var listPaymentRequest = new UserPaymentMethodsRequest(userToken, PaymentHubApiConfig.AppToken)
                {
                    Provider = _providerName,
                    Type = PAYMENT_METHOD_TYPE
                };
                var listPaymentResponse = await _paymentHubClient.PaymentMethods.GetByUserAsync(listPaymentRequest);
                // A null, failed or empty listing raises ArgumentNullException, which the general
                // catch below turns into an error response.
                if (listPaymentResponse == null || listPaymentResponse.HasError() || listPaymentResponse.Count == 0)
                    throw new ArgumentNullException("paymentMethodResponse");

                // When several methods match, the first one in the hub's list is used.
                var paymentMethodId = listPaymentResponse.FirstOrDefault().Id;

                // A fresh GUID per call means calling GerarPagamento twice sends two separate
                // payment requests, not a retry of the first.
                var referenceId = Guid.NewGuid().ToString();
                var ammout = DefinicoesPagtoPix.ValorPix;

                // Installments is 1 and the description embeds the order code, e.g. order 123
                // gives "Pagamento PDV Referente ao Pedido 123 - Pix Online".
                var newPaymentRequest = new CreatePaymentRequest(paymentMethodId, referenceId, ammout, userToken, PaymentHubApiConfig.AppToken)
                {
                    Installments = 1,
                    Description = $"Pagamento PDV Referente ao Pedido {DefinicoesPagtoPix.CodigoPedido} - Pix Online",
                    Customer = new Customer
                    {
                        Name = DefinicoesPagtoPix.Nome,
                        Email = DefinicoesPagtoPix.Email,
                        Document = DefinicoesPagtoPix.CnpjOuCpf
                    }
                };

                var response = await _paymentHubClient.Payments.CreateAsync(newPaymentRequest);

                if (response.HasError())
                    throw new Exception(response.ErrorMessage);

                // Shared state is updated before the response is built, so the caller can later
                // verify or cancel using the stored PagamentoId.
                DefinicoesPagtoPix.PagamentoId = response.Id.ToString();
                DefinicoesPagtoPix.Situacao = response.Status.ToString();
                DefinicoesPagtoPix.NumeroAutorizacao = response.Details.AuthorizationCode.ToString();

                // Every field except EndToEndId calls ToString on the hub value directly, so a
                // missing Pix detail ends in the general catch; EndToEndId uses ?. and stays null
                // when PixId is absent.
                return new SingleResponse<TransacaoPagamentoPix>
                {
                    Model = new TransacaoPagamentoPix
                    {
                        CodigoPedido = DefinicoesPagtoPix.CodigoPedido,
                        ValorPix = DefinicoesPagtoPix.ValorPix,
                        PagamentoId = response.Id.ToString(),
                        Status = response.Status.ToString(),
                        PixTransactionId = response.Details.Pix.PixTransactionId.ToString(),
                        PixImageInBase64 = response.Details.Pix.PixImageInBase64.ToString(),
                        AuthorizationCode = response.Details.AuthorizationCode.ToString(),
                        ReferenceId = response.ReferenceId.ToString(),
                        PaymentMethodName = response.PaymentMethodName.ToString(),
                        Provedor = _providerName,
                        ErrorMessage = response.ErrorMessage,
                        EndToEndId = response.Details.Pix.PixId?.ToString()
                    }
                };
            }
            catch (ResponseException wsException)
            {
                // The hub response carried by the exception is converted, keeping its details;
                // this catch must stay before the general one, as C# rejects a specific catch
                // placed after catch (Exception).
                Logger?.WriteException(wsException);
                return wsException.Response.ToSingleResponse<TransacaoPagamentoPix>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                return new SingleResponse<TransacaoPagamentoPix>(exception);
            }
        }

        /// <summary>
        /// Calls CheckStatusAsync first and uses only its error state, then fetches the payment
        /// with GetByIdAsync, whose data fills the result.
        /// </summary>
        public async Task<SingleResponse<TransacaoPagamentoPix>> VerificarStatus(string pagamentoId)
        {
            try
            {
                // A null id returns null rather than an error response, so callers must allow for
                // a null result.
                if (pagamentoId == null) return null;

                string userToken = GetUserPaymentHubToken();
                if (string.IsNullOrEmpty(userToken))
                    throw new Exception("Token não informado!");

                var statusRequest = new CheckPaymentStatusRequest(pagamentoId, userToken, PaymentHubApiConfig.AppToken);
                var response = await _paymentHubClient.Payments.CheckStatusAsync(statusRequest);

                if (response.HasError())
                    throw new Exception(response.ErrorMessage);

                var paymentRequest = new GetPaymentRequest(pagamentoId, userToken, PaymentHubApiConfig.AppToken);
                var paymentResponse = await _paymentHubClient.Payments.GetByIdAsync(paymentRequest);

                if (paymentResponse.HasError())
                    throw new Exception(paymentResponse.ErrorMessage);

                // Only a status equal to the description of Confirmado updates Situacao and
                // NumeroAutorizacao; PagamentoId is left as it was.
                if (paymentResponse.Status.ToString() == EnumHelper.GetDescription(Services.Pagamento.StatusTransacaoPix.Confirmado))
                {
                    DefinicoesPagtoPix.Situacao = paymentResponse.Status.ToString();
                    DefinicoesPagtoPix.NumeroAutorizacao = paymentResponse.Details.AuthorizationCode.ToString();
                }

                // ValorPix here comes from the hub's Details.Amount, not from DefinicoesPagtoPix
                // as in GerarPagamento.
                return new SingleResponse<TransacaoPagamentoPix>
                {
                    Model = new TransacaoPagamentoPix
                    {
                        CodigoPedido = DefinicoesPagtoPix.CodigoPedido,
                        ValorPix = paymentResponse.Details.Amount,
                        PagamentoId = paymentResponse.Id.ToString(),
                        Status = paymentResponse.Status.ToString(),
                        PixTransactionId = paymentResponse.Details.Pix.PixTransactionId.ToString(),
                        PixImageInBase64 = paymentResponse.Details.Pix.PixImageInBase64.ToString(),
                        AuthorizationCode = paymentResponse.Details.AuthorizationCode.ToString(),
                        ReferenceId = paymentResponse.ReferenceId.ToString(),
                        PaymentMethodName = paymentResponse.PaymentMethodName.ToString(),
                        Provedor = _providerName,
                        ErrorMessage = paymentResponse.ErrorMessage,
                        EndToEndId = paymentResponse.Details.Pix.PixId?.ToString()
                    }
                };
            }
            catch (Exception exception)
            {
                // This method has only the general catch, so a ResponseException becomes a
                // response built from the exception itself, not from its carried Response.
                Logger?.WriteException(exception);
                return new SingleResponse<TransacaoPagamentoPix>(exception);
            }
        }

        /// <summary>
        /// With forcarCanto false the status is checked first and a confirmed payment is returned
        /// unchanged instead of being cancelled; true skips that check.
        /// </summary>
        public async Task<SingleResponse<TransacaoPagamentoPix>> CancelarPagamento(string pagamentoId, bool forcarCanto = false)
        {
            try
            {
                if (pagamentoId == null) return null;
                if (!forcarCanto)
                {
                    var verificacaoStatus = await VerificarStatus(pagamentoId);
                    // If the check fails or returns null, Model is null, the comparison is false
                    // and cancellation goes ahead.
                    if (verificacaoStatus?.Model?.Status == EnumHelper.GetDescription(Services.Pagamento.StatusTransacaoPix.Confirmado))
                        return verificacaoStatus;
                }

                string userToken = GetUserPaymentHubToken();
                if (string.IsNullOrEmpty(userToken))
                    throw new Exception("Token não informado!");
                var cancelarRequest = new CancelPaymentRequest(pagamentoId, userToken, PaymentHubApiConfig.AppToken);
                var response = await _paymentHubClient.Payments.CancelAsync(cancelarRequest);

                if (response.HasError())
                    throw new Exception(response.ErrorMessage);

                // After cancelling, the payment is fetched again so the result reflects the hub's
                // state after the cancel.
                var paymentRequest = new GetPaymentRequest(pagamentoId, userToken, PaymentHubApiConfig.AppToken);
                var paymentResponse = await _paymentHubClient.Payments.GetByIdAsync(paymentRequest);

                if (paymentResponse.HasError())
                    throw new Exception(paymentResponse.ErrorMessage);

                // Only a Cancelado status clears PagamentoId and NumeroAutorizacao from the shared
                // state and stores the status; any other status leaves all three as they were.
                if (paymentResponse.Status.ToString() == EnumHelper.GetDescription(Services.Pagamento.StatusTransacaoPix.Cancelado))
                {
                    DefinicoesPagtoPix.PagamentoId = null;
                    DefinicoesPagtoPix.NumeroAutorizacao = null;
                    DefinicoesPagtoPix.Situacao = paymentResponse.Status.ToString();
                }

                return new SingleResponse<TransacaoPagamentoPix>
                {
                    Model = new TransacaoPagamentoPix
                    {
                        CodigoPedido = DefinicoesPagtoPix.CodigoPedido,
                        ValorPix = paymentResponse.Details.Amount,
                        PagamentoId = paymentResponse.Id.ToString(),
                        Status = paymentResponse.Status.ToString(),
                        PixTransactionId = paymentResponse.Details.Pix.PixTransactionId.ToString(),
                        PixImageInBase64 = paymentResponse.Details.Pix.PixImageInBase64.ToString(),
                        AuthorizationCode = paymentResponse.Details.AuthorizationCode.ToString(),
                        ReferenceId = paymentResponse.ReferenceId.ToString(),
                        PaymentMethodName = paymentResponse.PaymentMethodName.ToString(),
                        Provedor = _providerName,
                        ErrorMessage = paymentResponse.ErrorMessage,
                        EndToEndId = paymentResponse.Details.Pix.PixId?.ToString()
                    }
                };
            }
            catch (ResponseException wsException)
            {
                // Same conversion as in GerarPagamento: the exception's Response becomes the
                // returned SingleResponse.
                Logger?.WriteException(wsException);
                return wsException.Response.ToSingleResponse<TransacaoPagamentoPix>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);
                return new SingleResponse<TransacaoPagamentoPix>(exception);
            }
        }

        #region Metodos Auxiliares
        /// <summary>
        /// Maps hub status strings to Portuguese labels case-insensitively, e.g. "Confirmed" gives
        /// "Confirmado"; a null status throws from ToLower.
        /// </summary>
        public string StatusPixOnlineFormatado(string status)
        {
            switch (status.ToLower())
            {
                case "pending":
                    return "Pendente";
                case "canceled":
                    return "Cancelado";
                case "confirmed":
                    return "Confirmado";
                case "refunded":
                    return "Estornado";
                case "manualreconciliation":
                    return "Reconciliação Manual";
                default:
                    // Unknown statuses come back unchanged, keeping their original casing.
                    return status;
            }
        }

        #endregion

    }
}
