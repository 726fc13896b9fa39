/*
 * Calls the commission endpoints of one integration provider, each identified by ProviderSlug
 * under the integration-providers path. Every method first requires authentication on the request,
 * then writes the full URL into request.ResourceUrl and passes the request to RequestAsync. None
 * of them sets the HTTP verb, so the request type's own Method decides which verb is used and
 * whether a body is sent.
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
    public class IntegrationProviderCommissionService : BaseService, IIntegrationProviderCommissionService
    {
        private const string RESOURCE_URL = "/integration-providers";

        public IntegrationProviderCommissionService(PaymentHubSettings settings, IHttpClientFactory clientFactory, ILogger logger)
            : base(settings, clientFactory, logger) { }

        public async Task<IntegrationProviderCommissionBalanceResponse> GetCommissionsBalanceAsync(GetProviderCommissionsBalanceRequest request, CancellationToken cancellationToken = default)
        {
            // The throw happens inside an async method, so the caller sees it when awaiting the
            // returned task, before any HTTP traffic takes place.
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Example: ApiAddress 'A', slug 'p' and query 'x=1' give
            // 'A/integration-providers/p/commissions/balance?x=1'.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/commissions/balance?{request.GetQueryString()}";
            return await RequestAsync<GetProviderCommissionsBalanceRequest, IntegrationProviderCommissionBalanceResponse>(request, cancellationToken);
        }

        public async Task<IntegrationProviderCommissionSummaryResponse> GetCommissionsAsync(GetProviderCommissionsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/commissions?{request.GetQueryString()}";
            return await RequestAsync<GetProviderCommissionsRequest, IntegrationProviderCommissionSummaryResponse>(request, cancellationToken);
        }

        public async Task<Response> CreateCommissionWithdrawalAsync(CreateProviderCommissionWithdrawalRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // No query string here; the withdrawal data goes in the body only if the request's
            // Method is one that BuildContent fills.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/commissions/withdrawals";
            return await RequestAsync<CreateProviderCommissionWithdrawalRequest, Response>(request, cancellationToken);
        }

        public async Task<Response> CreateCommissionAdjustmentAsync(CreateProviderCommissionAdjustmentRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Returns the base Response, so callers get the raw JSON, the status code and any
            // errors that RequestAsync recorded.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderSlug}/commissions/adjustments";
            return await RequestAsync<CreateProviderCommissionAdjustmentRequest, Response>(request, cancellationToken);
        }
    }
}
