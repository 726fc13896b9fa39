/*
 * Builds the token request for one Open Delivery provider. The URL comes from OpenDeliveryHelper
 * for that provider, the credentials go into a form body, and the inherited request service sends
 * it, with its result returned unchanged.
 */
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Service.OpenDelivery.Utils;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery.API
{
    /// <summary>
    /// Pede o token do parceiro pelo fluxo client credentials do padrão (POST oauth/token com
    /// formulário) e devolve o resultado bruto.
    /// </summary>
    public class OpenDeliveryAuthApi : BaseApi, IOpenDeliveryAuthApi
    {
        public OpenDeliveryAuthApi(IWebRequestService requestService) : base(requestService)
        {
        }

        public async Task<SendResult> GetTokenAsync(OpenDeliveryOriginProvider provider, string clientId, string clientSecret, CancellationToken cancellationToken = default)
        {
            var url = OpenDeliveryHelper.GetUrl(provider, OpenDeliveryConstants.URL_AUTH_TOKEN);

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                // FormUrlEncodedContent escapes the values, so secrets containing characters such
                // as & or = arrive intact.
                request.Content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("grant_type", "client_credentials"),
                    new KeyValuePair<string, string>("client_id", clientId),
                    new KeyValuePair<string, string>("client_secret", clientSecret)
                });

                // The call is awaited inside the using block, so the request and its form body are
                // disposed only after the send completes.
                return await _requestService.SendAsync(request, cancellationToken);
            }
        }
    }
}
