/*
 * Client for the OpenDelivery logistics endpoints. Each method resolves an absolute URL for the
 * chosen provider through OpenDeliveryHelper.GetUrl and builds an HttpRequestMessage with a Bearer
 * authorization header. It serializes any body model to JSON with the shared options below, hands
 * the message to the injected request service and returns its SendResult unchanged. The methods
 * keep no state between calls, so they can be called in any order, and the caller supplies the
 * token each time. Calls that act on an existing delivery append the order Guid as the last path
 * segment.
 */
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Service.OpenDelivery.Models.Request;
using DeliveryIntegration.Service.OpenDelivery.Utils;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery.API
{
    public class OpenDeliveryLogisticsApi : BaseApi, IOpenDeliveryLogisticsApi
    {
        public OpenDeliveryLogisticsApi(IWebRequestService requestService) : base(requestService)
        {

        }
        /// <summary>
        /// Posts the simulation model to the availability endpoint; the using block disposes the
        /// message only after SendAsync has completed, because the await sits inside it.
        /// </summary>
        public async Task<SendResult> AvailabilityAsync(OpenDeliveryOriginProvider openDeliveryProvider,
            string token,
            SimulateDeliveryRequest model)
        {
            var url = OpenDeliveryHelper.GetUrl(openDeliveryProvider, "v1/logistics/availability");

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");
                // A null encoding makes StringContent fall back to UTF-8, so the content type goes
                // out as application/json with that charset.
                request.Content = new StringContent(JsonSerializer.Serialize(model, _jsonOptions), null, "application/json");

                return await _requestService.SendAsync(request);
            }
        }

        /// <summary>
        /// Posts a new delivery to the same collection path that DeliveryDetailsAsync later reads
        /// from by order id.
        /// </summary>
        public async Task<SendResult> NewDeliveryAsync(OpenDeliveryOriginProvider openDeliveryProvider,
            string token,
            NewDeliveryRequest model)
        {
            var url = OpenDeliveryHelper.GetUrl(openDeliveryProvider, "v1/logistics/delivery");

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");
                request.Content = new StringContent(JsonSerializer.Serialize(model, _jsonOptions), null, "application/json");

                return await _requestService.SendAsync(request);
            }
        }

        public async Task<SendResult> DeliveryDetailsAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId)
        {
            // The Guid is formatted in its default hyphenated form, for example
            // v1/logistics/delivery/3f2504e0-4f89-11d3-9a0c-0305e82c3301.
            var url = OpenDeliveryHelper.GetUrl(openDeliveryProvider, $"{"v1/logistics/delivery"}/{orderId}");

            // A GET with no content, so only the header is set and nothing is serialized.
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");

                return await _requestService.SendAsync(request);
            }
        }

        /// <summary>
        /// Posts with no body; the order id in the path alone identifies the delivery that is
        /// ready.
        /// </summary>
        public async Task<SendResult> ReadyForPickupAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId)
        {
            var url = OpenDeliveryHelper.GetUrl(openDeliveryProvider, $"{"v1/logistics/readyForPickup"}/{orderId}");

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");

                return await _requestService.SendAsync(request);
            }
        }

        /// <summary>
        /// Like the methods after it, this posts its model to an action path ending in the order
        /// id, so the model carries only the action details and not the id.
        /// </summary>
        public async Task<SendResult> OrderPickupAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId, OrderPickupRequest model)
        {
            var url = OpenDeliveryHelper.GetUrl(openDeliveryProvider, $"{"v1/logistics/orderPicked"}/{orderId}");

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");
                request.Content = new StringContent(JsonSerializer.Serialize(model, _jsonOptions), null, "application/json");

                return await _requestService.SendAsync(request);
            }
        }

        public async Task<SendResult> FinishDeliveryAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId, FinishDeliveryRequest model)
        {
            var url = OpenDeliveryHelper.GetUrl(openDeliveryProvider, $"{"v1/logistics/finishDelivery"}/{orderId}");

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");
                request.Content = new StringContent(JsonSerializer.Serialize(model, _jsonOptions), null, "application/json");

                return await _requestService.SendAsync(request);
            }
        }

        public async Task<SendResult> HandleProblemAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId, HandleProblemRequest model)
        {
            var url = OpenDeliveryHelper.GetUrl(openDeliveryProvider, $"{"v1/logistics/handleProblem"}/{orderId}");

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");
                request.Content = new StringContent(JsonSerializer.Serialize(model, _jsonOptions), null, "application/json");

                return await _requestService.SendAsync(request);
            }
        }

        public async Task<SendResult> CancelDeliveryAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId, CancelDeliveryRequest model)
        {
            var url = OpenDeliveryHelper.GetUrl(openDeliveryProvider, $"{"v1/logistics/cancel"}/{orderId}");

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");
                request.Content = new StringContent(JsonSerializer.Serialize(model, _jsonOptions), null, "application/json");

                return await _requestService.SendAsync(request);
            }
        }

        /// <summary>
        /// Shared by every serializing method. WhenWritingNull omits null properties, so a
        /// VehicleRequest whose containerSize is null sends no containerSize key, while
        /// non-nullable values such as a zero totalWeight are still written. No naming policy is
        /// set, so the keys are the property names as declared.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

    }
}
