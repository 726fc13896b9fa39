/*
 * Lists, reads and creates affiliates of a partner named by ProviderName under the partners path.
 * Each method requires authentication, writes the URL into the request and returns the result of
 * RequestAsync; the verb comes from the request object. ListAffiliatesAsync and
 * CreateAffiliateAsync build the same URL, so only their request's Method and their response type
 * tell them apart.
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
    public class PartnerService : BaseService, IPartnerService
    {
        private const string RESOURCE_URL = "/partners";

        public PartnerService(PaymentHubSettings settings, IHttpClientFactory clientFactory, ILogger logger)
            : base(settings, clientFactory, logger) { }

        public async Task<AffiliatesResponse> ListAffiliatesAsync(ListAffiliatesRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderName}";
            var response = await RequestAsync<ListAffiliatesRequest, AffiliatesResponse>(request, cancellationToken);
            return response;
        }

        public async Task<AffiliateResponse> GetAffiliateAsync(GetAffiliateRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Example: ApiAddress 'A', ProviderName 'n' and TaxID 't' give 'A/partners/n/t'. TaxID
            // is inserted as is, with no URL encoding here.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderName}/{request.TaxID}";
            var response = await RequestAsync<GetAffiliateRequest, AffiliateResponse>(request, cancellationToken);
            return response;
        }

        public async Task<AffiliateResponse> CreateAffiliateAsync(CreateAffiliateRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Same URL as ListAffiliatesAsync, but the reply is parsed into a single
            // AffiliateResponse.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderName}";
            var response = await RequestAsync<CreateAffiliateRequest, AffiliateResponse>(request, cancellationToken);
            return response;
        }
    }
}
