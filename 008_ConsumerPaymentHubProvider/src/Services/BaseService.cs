/*
 * Sends one HTTP call per request object and turns the reply into a typed response.
 * SendRequestAsync sets the named client's headers through BuildHttpClient, builds a body through
 * BuildContent and dispatches by verb. RequestAsync then reads the body, deserializes it or
 * records an error, and stamps the raw JSON and status code onto the result. Derived services fill
 * in ResourceUrl, and sometimes Method, before calling RequestAsync.
 */
using Consumer.Core.Json;
using Consumer.PaymentHub.Provider.Exceptions;
using Consumer.PaymentHub.Provider.Extensions;
using Consumer.PaymentHub.Provider.Models.Requests;
using Consumer.PaymentHub.Provider.Models.Responses;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Consumer.PaymentHub.Provider.Services
{
    public abstract class BaseService
    {
        /// <summary>
        /// Protected so derived services can read ApiAddress when they build URLs.
        /// </summary>
        protected readonly PaymentHubSettings _settings;
        private readonly IHttpClientFactory _clientFactory;
        private readonly ILogger _logger;

        public BaseService(PaymentHubSettings settings, IHttpClientFactory clientFactory, ILogger logger)
        {
            _settings = settings;
            _clientFactory = clientFactory;
            _logger = logger;
        }

        public async Task<TResponse> RequestAsync<TRequest, TResponse>(TRequest request, CancellationToken cancellationToken = default)
            where TRequest : Models.Requests.Request
            where TResponse : Models.Responses.Response, new()
        {
            // Sending sits outside the try, so connection failures, cancellation or a malformed
            // auth header are thrown to the caller instead of being recorded on the response.
            var httpResponse = await SendRequestAsync(request, cancellationToken);

            // Placeholder result kept when the body is empty or is not valid JSON for TResponse;
            // only a successful deserialize replaces it.
            var response = new TResponse() as Models.Responses.Response;
            try
            {
                // Serialized here as well, so GET calls also get a JsonRequest value, since
                // BuildContent serializes only when a body is sent.
                string jsonRequest = JsonConverter.Serialize(request);
                string jsonResponse = await httpResponse.Content.ReadAsStringAsync();
                // An empty body with a failure status throws, and the catch below turns that into
                // an error carrying the status; an empty success such as 204 leaves the blank
                // placeholder.
                if (string.IsNullOrEmpty(jsonResponse))
                {
                    if (!httpResponse.IsSuccessStatusCode)
                        throw new PaymentHubException(httpResponse.StatusCode, "Não foi possível realizar a operação no Consumer PaymentHub.");
                }
                else
                {
                    // A body that does not parse as TResponse, such as an HTML error page, is kept
                    // as error text together with the HTTP status.
                    if (jsonResponse.IsJson<TResponse>())
                    {
                        _logger.LogInformation(GetEventId(request, "Response"), jsonResponse);
                        response = JsonConverter.Deserialize<TResponse>(jsonResponse);
                    }
                    else
                        response.AddError(httpResponse.StatusCode, jsonResponse);
                }

                // Set only when nothing threw; on the catch paths the response carries just the
                // error.
                response.JsonRequest = jsonRequest;
                response.JsonResponse = jsonResponse;
                response.StatusCode = httpResponse.StatusCode;
            }
            catch (PaymentHubException ex)
            {
                response.AddError(ex.StatusCode, ex);
            }
            catch (Exception ex)
            {
                // Any other failure, including a deserialize error, is recorded as 500 whatever
                // the real HTTP status was.
                response.AddError(HttpStatusCode.InternalServerError, ex);
            }

            return (TResponse)response;
        }

        private HttpClient BuildHttpClient<TRequest>(TRequest request) where TRequest : Models.Requests.Request
        {
            // Every service asks for the same client name, so all of them share whatever client
            // the factory returns for it.
            var httpClientName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            var httpClient = _clientFactory.CreateClient(httpClientName);
            // CustomHttpClientFactory hands back the same client per name, so headers left by the
            // previous call (another user's token included) are dropped first.
            httpClient.DefaultRequestHeaders.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(request.ContentType.ToDescription()));

            if (request.HasAcceptLanguage())
                httpClient.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(request.AcceptLanguage.Name));

            if (request.HasAuthentication())
            {
                // Authentication types other than these three add no auth header.
                switch (request.Authentication.Type)
                {
                    case AuthenticationType.Basic:
                    case AuthenticationType.Bearer:
                        // Relies on Authentication.ToString() giving 'scheme credentials';
                        // otherwise Parse throws FormatException.
                        httpClient.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse(request.Authentication.ToString());
                        break;
                    case AuthenticationType.Header:
                        // TryAddWithoutValidation returns false instead of throwing, so any pair
                        // it rejects is left out of the headers.
                        var headers = (HeaderAuthentication)request.Authentication;
                        foreach (var header in headers.Headers)
                            httpClient.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);

                        break;
                }
            }
            return httpClient;
        }

        private HttpContent BuildContent<TRequest>(TRequest request) where TRequest : Models.Requests.Request
        {
            HttpContent httpContent = null;
            // Only these verbs get a body; GET and any other method send null content.
            RequestMethod[] methods = { RequestMethod.POST, RequestMethod.PUT, RequestMethod.PATCH, RequestMethod.DELETE };

            if (request != null && methods.Contains(request.Method))
            {
                // Content types other than Json and FormUrlEncoded leave the content null even for
                // POST.
                switch (request.ContentType)
                {
                    case ContentType.Json:
                        string data = JsonConverter.Serialize(request);
                        request.JsonRequest = data;
                        httpContent = new StringContent(data, Encoding.UTF8, request.ContentType.ToDescription());
                        break;
                    case ContentType.FormUrlEncoded:
                        httpContent = new FormUrlEncodedContent(request.ToKeyValuePairList());
                        break;
                }
            }

            return httpContent;
        }

        private async Task<HttpResponseMessage> SendRequestAsync<TRequest>(TRequest request, CancellationToken cancellationToken)
            where TRequest : Models.Requests.Request
        {
            var httpClient = BuildHttpClient(request);
            var content = BuildContent(request);

            switch (request.Method)
            {
                case RequestMethod.POST:
                    return await httpClient.PostAsync(request.ResourceUrl, content, cancellationToken);
                case RequestMethod.PUT:
                    return await httpClient.PutAsync(request.ResourceUrl, content, cancellationToken);
                case RequestMethod.PATCH:
                    var requestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), request.ResourceUrl)
                    {
                        Content = content
                    };
                    return await httpClient.SendAsync(requestMessage, cancellationToken);
                case RequestMethod.DELETE:
                    // DELETE is built by hand so the content built for it travels as the body.
                    var deleteMessage = new HttpRequestMessage(HttpMethod.Delete, request.ResourceUrl)
                    {
                        Content = content
                    };
                    return await httpClient.SendAsync(deleteMessage, cancellationToken);
                // Any Method value not listed above, GET included, is sent as GET, and the content
                // is not used.
                default:
                    return await httpClient.GetAsync(request.ResourceUrl, cancellationToken);
            }
        }

        private EventId GetEventId(Models.Requests.Request request, string type)
        {
            // Example: type 'Response' and a POST to 'A/merchants/publish' give event 2 named
            // 'Response => POST A/merchants/publish'.
            var id = new EventId(2, $"{type} => {request.Method} {request.ResourceUrl}");
            return id;
        }
    }
}
