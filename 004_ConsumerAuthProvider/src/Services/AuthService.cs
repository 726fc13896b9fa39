/*
 * Sends authenticate and refresh requests to the configured auth API through the BaseService
 * request call and returns its AuthResponse result. Each method sets the request's ResourceUrl
 * from the settings just before sending, so callers don't have to set it.
 */
using Consumer.Auth.Provider.Models.Auth;
using Consumer.Providers.Application.Services;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Consumer.Auth.Provider.Services
{
    public interface IAuthService
    {
        Task<AuthResponse> AuthenticateAsync(AuthenticateCredentialsRequest request, CancellationToken cancellationToken = default);
        Task<AuthResponse> RefreshTokenAsync(RefreshCredentialsRequest request, CancellationToken cancellationToken = default);
    }

    public class AuthService : BaseService, IAuthService
    {
        protected readonly AuthSettings _settings;
        public AuthService(AuthSettings settings, IHttpClientFactory clientFactory, ILogger logger, System.Action<IBaseService> initOptions = null)
            : base(clientFactory, logger, initOptions)
        {
            _settings = settings;
        }

        public async Task<AuthResponse> AuthenticateAsync(AuthenticateCredentialsRequest request, CancellationToken cancellationToken = default)
        {
            // Replaces any ResourceUrl already on the request. With AuthApiAddress "A", the target
            // becomes "A/auth".
            request.ResourceUrl = $"{_settings.AuthApiAddress}/auth";

            var response = await RequestAsync<AuthenticateCredentialsRequest, AuthResponse>(request, cancellationToken);
            return response;
        }

        public async Task<AuthResponse> RefreshTokenAsync(RefreshCredentialsRequest request, CancellationToken cancellationToken = default)
        {
            // Throws before any URL is set or any request is sent when the request carries no
            // authentication.
            if (!request.HasAuthentication())
                throw new System.UnauthorizedAccessException();

            // Uses the same base address as AuthenticateAsync with the refresh path added, so "A"
            // gives "A/auth/refresh".
            request.ResourceUrl = $"{_settings.AuthApiAddress}/auth/refresh";

            var response = await RequestAsync<RefreshCredentialsRequest, AuthResponse>(request, cancellationToken);
            return response;
        }
    }
}
