/*
 * Wires the auth settings to an AuthService and exposes both through IAuthClient, so callers reach
 * the service through the Auth property. Settings come either from options or directly, and a
 * static factory builds a client without injected dependencies. Settings and the service share one
 * settings instance.
 */
using Consumer.Auth.Provider.Services;
using Consumer.Core.Providers.Customizations;
using Consumer.Providers.Application.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;

namespace Consumer.Auth.Provider
{
    public interface IAuthClient
    {
        /// <summary>
        /// Configurações de <see cref="AuthSettings"/>
        /// </summary>
        AuthSettings Settings { get; }

        /// <summary>
        /// Acesso a <see cref="Services.IAuthService"/>
        /// </summary>
        IAuthService Auth { get; }
    }

    public class AuthClient : IAuthClient
    {
        public AuthSettings Settings { get; private set; }
        public IAuthService Auth { get; private set; }

        // constructors
        public AuthClient(
            IOptionsSnapshot<AuthSettings> settings,
            IHttpClientFactory clientFactory,
            ILogger<AuthClient> logger,
            Action<IBaseService> initOptions = null) : this(settings.Value, clientFactory, logger, initOptions)
        {
        }

        public AuthClient(
            AuthSettings settings,
            IHttpClientFactory clientFactory,
            ILogger<AuthClient> logger,
            Action<IBaseService> initOptions = null)
        {
            Settings = settings;
            // The service keeps this same settings reference and reads it again on each call when
            // it builds a URL.
            Auth = new AuthService(settings, clientFactory, logger, initOptions);
        }

        public static IAuthClient CreateClient(
            AuthSettings settings,
            Action<IBaseService> initOptions = null)
        {
            // Creates its own factory and logger, so the caller passes in only settings and the
            // optional init action.
            var clientFactory = new CustomHttpClientFactory();
            var logger = new CustomNullLogger<AuthClient>();

            return new AuthClient(settings, clientFactory, logger, initOptions);
        }
    }
}
