/*
 * Reads one merchant by id and publishes merchant data, both under the merchants path. Each method
 * demands authentication, writes the URL into the caller's request object and lets the request's
 * own Method choose the verb.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Requests;
using Consumer.PaymentHub.Provider.Models.Responses;
using Microsoft.Extensions.Logging;

namespace Consumer.PaymentHub.Provider.Services
{
    public class MerchantService : BaseService, IMerchantService
    {
        private const string RESOURCE_URL = "/merchants";

        public MerchantService(PaymentHubSettings settings, IHttpClientFactory clientFactory, ILogger logger)
            : base(settings, clientFactory, logger) { }

        public async Task<MerchantResponse> GetAsync(GetMerchantRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();
            
            // Example: ApiAddress 'A' and MerchantId 7 give 'A/merchants/7'; the request object
            // keeps this URL after the call.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.MerchantId}";
            return await RequestAsync<GetMerchantRequest, MerchantResponse>(request, cancellationToken);
        }

        public async Task<MerchantResponse> PublishAsync(PublishMerchantRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // The publish URL carries no merchant id, yet it returns the same MerchantResponse
            // type as GetAsync.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/publish";
            return await RequestAsync<PublishMerchantRequest, MerchantResponse>(request, cancellationToken);
        }
    }
}
