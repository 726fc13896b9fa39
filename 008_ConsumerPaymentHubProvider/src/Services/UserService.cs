/*
 * Wraps the users endpoints: search, lookup by internal or external id, save, credential check and
 * fetching a user's provider configurations. Each method throws UnauthorizedAccessException when
 * the request has no authentication. It then writes the target URL into the request's ResourceUrl
 * and returns what the inherited RequestAsync produces for the matching response type.
 * GetByIdAsync and GetByExternalIdAsync share GetUserRequest, so which fields matter depends on
 * the method called: Id for the first, ExternalId and App for the second.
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
	public class UserService : BaseService, IUserService
    {
        private const string RESOURCE_URL = "/users";

        public UserService(PaymentHubSettings settings, IHttpClientFactory clientFactory, ILogger logger) : base(settings, clientFactory, logger)
        {
        }

        public async Task<SearchUsersResponse> SearchAsync(SearchUsersRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // Builds {ApiAddress}/users?{query} from GetQueryString. Unlike its siblings, this
            // method returns the awaited call directly, which gives the same result.
            request.ResourceUrl = _settings.ApiAddress + "/users?" + request.GetQueryString();

            return await RequestAsync<SearchUsersRequest, SearchUsersResponse>(request, cancellationToken);
        }

        public async Task<UserResponse> GetByIdAsync(GetUserRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/{request.Id}";

            var response = await RequestAsync<GetUserRequest, UserResponse>(request, cancellationToken);
            return response;
        }

        public async Task<UserResponse> GetByExternalIdAsync(GetUserRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // ExternalId and App become two path segments and Id is ignored, so ExternalId "u1"
            // with App "web" gives {ApiAddress}/users/external/u1/web.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}/external/{request.ExternalId}/{request.App}";

            var response = await RequestAsync<GetUserRequest, UserResponse>(request, cancellationToken);
            return response;
        }

        public async Task<UserResponse> SaveAsync(SaveUserRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // SaveAsync targets the bare {ApiAddress}/users path, with no id in the URL.
            request.ResourceUrl = $"{_settings.ApiAddress}{RESOURCE_URL}";

            var response = await RequestAsync<SaveUserRequest, UserResponse>(request, cancellationToken);
            return response;
        }

        public async Task<CheckUserCredentialsResponse> CheckCredentialsAsync(CheckUserCredentialsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            request.ResourceUrl = _settings.ApiAddress + "/users/check-credentials";

            var response = await RequestAsync<CheckUserCredentialsRequest, CheckUserCredentialsResponse>(request, cancellationToken);
            return response;
        }

        public async Task<GetUserProviderConfigurationsResponse> GetProviderConfigurationsAsync(GetUserProviderConfigurationsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // An Id that is null or not positive selects the external form. Id null, ExternalId
            // "u1", App "web" and ProviderName "p" give
            // {ApiAddress}/users/external/u1/web/provider/p/configurations. Id 7 gives
            // {ApiAddress}/users/7/provider/p/configurations and ignores ExternalId and App.
            request.ResourceUrl = request.Id == null || request.Id <= 0
                ? $"{_settings.ApiAddress}{RESOURCE_URL}/external/{request.ExternalId}/{request.App}/provider/{request.ProviderName}/configurations"
                : $"{_settings.ApiAddress}{RESOURCE_URL}/{request.Id}/provider/{request.ProviderName}/configurations";

            var response = await RequestAsync<GetUserProviderConfigurationsRequest, GetUserProviderConfigurationsResponse>(request, cancellationToken);
            return response;
        }
    }
}
