/*
 * Reads payment methods through the base service under the /payment-methods path. Each method
 * first rejects a request that reports no authentication by throwing UnauthorizedAccessException.
 * It then writes the full URL into the request's ResourceUrl and awaits the inherited
 * RequestAsync, typed with the response to return. The constructor passes the settings, client
 * factory and logger straight to the base class.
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
    public class PaymentMethodService : BaseService, IPaymentMethodService
    {
        private const string RESOURCE_URL = "/payment-methods";

        public PaymentMethodService(PaymentHubSettings settings, IHttpClientFactory clientFactory, ILogger logger) : base(settings, clientFactory, logger)
        {
        }

        public async Task<UserPaymentMethodsResponse> GetByUserAsync(UserPaymentMethodsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // Whatever GetQueryString returns follows the ?, giving
            // {ApiAddress}/payment-methods?{query}.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}?{request.GetQueryString()}";

            var response = await RequestAsync<UserPaymentMethodsRequest, UserPaymentMethodsResponse>(request, cancellationToken);
            return response;
        }

        public async Task<PaymentMethodResponse> GetByIdAsync(GetPaymentMethodRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // PaymentMethodId becomes the last path segment; a null id interpolates as empty and
            // leaves a trailing slash.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.PaymentMethodId}";

            var response = await RequestAsync<GetPaymentMethodRequest, PaymentMethodResponse>(request, cancellationToken);
            return response;
        }
    }
}
