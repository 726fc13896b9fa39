using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service
{
    /// <summary>
    /// Envia as requisições das integrações por um HttpClient e devolve status e corpo como texto.
    /// </summary>
    public class WebRequestService : IWebRequestService
    {
        /// <summary>
        /// One HttpClient is shared by every instance built without arguments and is created on
        /// first use. Reusing it avoids opening sockets per request.
        /// </summary>
        private static readonly Lazy<HttpClient> Compartilhado = new Lazy<HttpClient>(() => new HttpClient());
        private readonly HttpClient _client;

        /// <summary>Usa um HttpClient único para o processo.</summary>
        public WebRequestService() : this(Compartilhado.Value)
        {
        }

        public WebRequestService(HttpClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public async Task<SendResult> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken = default)
        {
            // The response is disposed on return, so only the copied status and body text leave
            // this method. The request is not disposed here.
            using (var response = await _client.SendAsync(request, cancellationToken).ConfigureAwait(false))
            {
                // A response with no content yields null, not an empty string.
                string content = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return new SendResult
                {
                    Success = response.IsSuccessStatusCode,
                    StatusCode = (int)response.StatusCode,
                    Content = content
                };
            }
        }
    }
}
