/*
 * Sends one authenticated cache-clear call to the MeldaNia API. ClearAllFromCacheAsync throws
 * UnauthorizedAccessException for a request without authentication, then sets the URL from
 * MeldaNiaApiAddress and passes the request to the inherited RequestAsync.
 */
using MeldaNia.Provider.Models.MeldaNia;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Consumer.Providers.Application.Models;
using System.Net.Http;
using Consumer.Providers.Application.Services;

namespace MeldaNia.Provider.Services
{
    /// <summary>
    /// Client for the general MeldaNia API; for now it only clears the remote cache.
    /// </summary>
    public class MeldaNiaService :  BaseService, IMeldaNiaService
    {
        private readonly MeldaNiaSettings _settings;

        public MeldaNiaService(MeldaNiaSettings settings, IHttpClientFactory clientFactory, ILogger logger,
            Action<IBaseService> initOptions = null) :
                base(clientFactory, logger, initOptions)
        {
            _settings = settings;
        }

        #region Cache

        /// <summary>
        /// Async Method to clear all values in cache
        /// </summary>
        public async Task<ClearAllFromCacheResponse> ClearAllFromCacheAsync(ClearAllFromCacheRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // The path is fixed and carries no id, so the call always targets the same resource.
            // The HTTP method is whatever the request object already holds.
            request.ResourceUrl = $"{_settings.MeldaNiaApiAddress}/mdcardapio/limpar-cache";

            var response = await base.RequestAsync
                        <ClearAllFromCacheRequest, ClearAllFromCacheResponse>(request, cancellationToken);
            return response;
        }

        #endregion Cache

    }
}
