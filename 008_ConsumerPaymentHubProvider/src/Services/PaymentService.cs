/*
 * Wraps the payments endpoints: search, fetch by id, create, cancel, status check, disabling
 * blocks and card tokenization. Every method follows the same three steps. It throws
 * UnauthorizedAccessException if the request reports no authentication, sets the request's
 * ResourceUrl from the configured ApiAddress plus a path, then awaits the inherited RequestAsync
 * with the request and response types. Because the URL is stored on the caller's request object,
 * calling a second method with the same object overwrites the earlier URL.
 */
using Consumer.PaymentHub.Provider.Models.Requests;
using Consumer.PaymentHub.Provider.Models.Responses;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Consumer.PaymentHub.Provider.Services
{
	public class PaymentService : BaseService, IPaymentService
    {
        /// <summary>
        /// Only CreateAsync uses RESOURCE_URL; the other methods spell the /payments prefix inline,
        /// so changing this constant alone moves only payment creation.
        /// </summary>
        private const string RESOURCE_URL = "/payments";

        public PaymentService(PaymentHubSettings settings, IHttpClientFactory clientFactory, ILogger logger) : base(settings, clientFactory, logger)
        {
        }

        public async Task<SearchPaymentResponse> SearchAsync(SearchPaymentRequest request, CancellationToken cancellationToken = default)
        {
            // The check runs before the URL is built, so a rejected request leaves its ResourceUrl
            // untouched.
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // Whatever GetQueryString returns follows the ?, giving {ApiAddress}/payments?{query};
            // an empty query leaves a bare trailing ?.
            request.ResourceUrl = _settings.ApiAddress + "/payments?" + request.GetQueryString();

            var response = await RequestAsync<SearchPaymentRequest, SearchPaymentResponse>(request, cancellationToken);
            return response;
        }

        public async Task<PaymentResponse> GetByIdAsync(GetPaymentRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // Id is appended as the last path segment, so Id 42 gives {ApiAddress}/payments/42.
            request.ResourceUrl = _settings.ApiAddress + "/payments/" + request.Id;

            var response = await RequestAsync<GetPaymentRequest, PaymentResponse>(request, cancellationToken);
            return response;
        }

        public async Task<PaymentResponse> CreateAsync(CreatePaymentRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            request.ResourceUrl = _settings.ApiAddress + RESOURCE_URL;

            var response = await RequestAsync<CreatePaymentRequest, PaymentResponse>(request, cancellationToken);
            return response;
        }

        public async Task<Response> CancelAsync(CancelPaymentRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // Cancel, check-status and blocks/disable use fixed paths, so unlike GetByIdAsync no
            // payment id appears in the URL.
            request.ResourceUrl = _settings.ApiAddress + "/payments/cancel";

            var response = await RequestAsync<CancelPaymentRequest, Response>(request, cancellationToken);
            return response;
        }

        public async Task<PaymentResponse> CheckStatusAsync(CheckPaymentStatusRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            request.ResourceUrl = _settings.ApiAddress + "/payments/check-status";

            var response = await RequestAsync<CheckPaymentStatusRequest, PaymentResponse>(request, cancellationToken);
            return response;
        }

        public async Task<Response> DisableBlocksAsync(DisablePaymentBlocksRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            request.ResourceUrl = _settings.ApiAddress + "/payments/blocks/disable";

            var response = await RequestAsync<DisablePaymentBlocksRequest, Response>(request, cancellationToken);
            return response;
        }

        public async Task<TokenizeCardResponse> TokenizeCardAsync(string providerName, TokenizeCardRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // providerName goes into the path as passed, so "abc" gives
            // {ApiAddress}/payments/abc/cards/tokenize. This is the only method that takes an
            // argument besides the request.
            request.ResourceUrl = _settings.ApiAddress + "/payments/" + providerName + "/cards/tokenize";

            var response = await RequestAsync<TokenizeCardRequest, TokenizeCardResponse>(request, cancellationToken);
            return response;
        }
    }
}
