/*
 * Looks up, lists and connects integration providers, and runs their external authentication and
 * its validation. Every method here sets request.Method itself: GET for the two reads, so no body
 * is sent, and POST for the three actions, so BuildContent sends the request as the body. Each
 * method checks authentication, builds ResourceUrl from ApiAddress and returns whatever
 * RequestAsync produces.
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
    public class IntegrationProviderService : BaseService, IIntegrationProviderService
    {
        private const string RESOURCE_URL = "/integration-providers";

        public IntegrationProviderService(PaymentHubSettings settings, IHttpClientFactory clientFactory, ILogger logger)
            : base(settings, clientFactory, logger) { }

        public async Task<IntegrationProviderResponse> GetAsync(GetIntegrationProviderRequest request, CancellationToken cancellationToken = default)
        {
            // Rejects unauthenticated requests before Method or ResourceUrl is touched, so a
            // rejected request is left unchanged.
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            // Overwrites any Method the caller set, so this call is always a GET whose URL ends in
            // the provider Id.
            request.Method = RequestMethod.GET;
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.Id}";
            var response = await RequestAsync<GetIntegrationProviderRequest, IntegrationProviderResponse>(request, cancellationToken);
            return response;
        }

        public async Task<GetAllIntegrationProviderResponse> GetAllAsync(GetAllIntegrationProviderRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            request.Method = RequestMethod.GET;
            // Filters go in the query string because a GET sends no body; for example, ApiAddress
            // 'A' with query 'page=2' gives 'A/integration-providers?page=2'.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}?{request.GetQueryString()}";
            var response = await RequestAsync<GetAllIntegrationProviderRequest, GetAllIntegrationProviderResponse>(request, cancellationToken);
            return response;
        }

        public async Task<ConnectIntegrationProviderResponse> ConnectAsync(ConnectIntegrationProviderRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            request.Method = RequestMethod.POST;
            // The path uses ProviderName rather than an Id, as in
            // 'A/integration-providers/n/connect'. The POST body is the JSON of the whole request,
            // or form pairs if its ContentType says so.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderName}/connect";
            var response = await RequestAsync<ConnectIntegrationProviderRequest, ConnectIntegrationProviderResponse>(request, cancellationToken);
            return response;
        }

        public async Task<ExternalAuthenticationIntegrationProviderResponse> ExternalAuthenticationAsync(ExternalAuthenticationIntegrationProviderRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            request.Method = RequestMethod.POST;
            // Same POST pattern as ConnectAsync, on the external-authentication path.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderName}/external-authentication";
            var response = await RequestAsync<ExternalAuthenticationIntegrationProviderRequest, ExternalAuthenticationIntegrationProviderResponse>(request, cancellationToken);
            return response;
        }

        public async Task<ValidateAuthenticationIntegrationProviderResponse> ValidateAuthenticationAsync(ValidateAuthenticationIntegrationProviderRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication()) throw new UnauthorizedAccessException();

            request.Method = RequestMethod.POST;
            // Same POST pattern again, on the validate-authentication path.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.ProviderName}/validate-authentication";
            var response = await RequestAsync<ValidateAuthenticationIntegrationProviderRequest, ValidateAuthenticationIntegrationProviderResponse>(request, cancellationToken);
            return response;
        }
    }
}
