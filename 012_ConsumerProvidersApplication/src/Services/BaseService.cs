/*
 * Sends a typed Request over HTTP and folds every outcome into a typed Response instead of
 * throwing. RequestAsync calls SendRequestAsync, then sorts the body into success data or an error
 * message. SendRequestAsync serializes the request once, takes a named client and raises
 * OnBeforeBuildRequest; inside a retry policy it rebuilds the content and message for each
 * attempt, adds the user agent, accept, language, authorization and custom headers, raises
 * OnBeforeSendRequest and sends. Only GET requests or those flagged idempotent are retried, and
 * subclasses may replace the retry policy.
 */
using Consumer.Core.Json;
using Consumer.Providers.Application.Exceptions;
using Consumer.Providers.Application.Extensions;
using Consumer.Providers.Application.Jwt;
using Consumer.Providers.Application.Models;
using Microsoft.Extensions.Logging;
using Polly;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Consumer.Providers.Application.Services
{
    public abstract class BaseService : IBaseService
    {
        private readonly IHttpClientFactory _clientFactory;
        private readonly ILogger _logger;

        /// <summary>
        /// Raised once per call, after the JSON text is captured: changes made here still reach the
        /// URL, headers and query or form content, but not a Json or Text body.
        /// </summary>
        public event Action<Request> OnBeforeBuildRequest;
        /// <summary>
        /// Raised before every attempt, retries included, with the fully built message, so handlers
        /// can make last edits to it.
        /// </summary>
        public event Action<Request, HttpRequestMessage> OnBeforeSendRequest;

        public BaseService(IHttpClientFactory clientFactory, ILogger logger, Action<IBaseService> initOptions = null)
        {
            _clientFactory = clientFactory;
            _logger = logger;
            // Runs at the end of this constructor, before any derived constructor body has run, so
            // it suits event subscriptions.
            initOptions?.Invoke(this);
        }

        public async Task<TResponse> RequestAsync<TRequest, TResponse>(TRequest request, CancellationToken cancellationToken = default)
            where TRequest : Request
            where TResponse : Response, new()
        {
            // Created before the try so that every path, including a caller's cancellation caught
            // below, returns a response rather than throwing.
            TResponse response = new TResponse();

            try
            {
                HttpResponseMessage httpResponse = await SendRequestAsync(request, cancellationToken);
                // The body is read for every status, since both branches below inspect it.
                string jsonResponse = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    // On success, an empty body or text that IsJson rejects for TResponse keeps
                    // the fresh response; the HTTP status is still set below.
                    if (!string.IsNullOrEmpty(jsonResponse))
                    {
                        if (jsonResponse.IsJson<TResponse>())
                        {
                            response = jsonResponse.Deserialize<TResponse>();
                        }
                    }
                }
                else
                {
                    // Error bodies are tried in order: the ErrorResponse shape, then TResponse,
                    // then a JSON string, and finally the raw text kept verbatim as the message.
                    if (jsonResponse.IsJson<ErrorResponse>())
                    {
                        var errorResponse = jsonResponse.Deserialize<ErrorResponse>();
                        response.AddError(errorResponse.StatusCode, errorResponse.Message);
                    }
                    else if (jsonResponse.IsJson<TResponse>())
                    {
                        // A deserialized TResponse replaces the fresh one and gets no ErrorMessage
                        // here; HasError still becomes true once the status is set below, for any
                        // status of 400 or more.
                        response = jsonResponse.Deserialize<TResponse>();
                    }
                    else if (jsonResponse.IsJson<string>())
                    {
                        var simpleResponse = jsonResponse.Deserialize<string>();
                        response.AddError(httpResponse.StatusCode, simpleResponse);
                    }
                    else
                    {
                        response.AddError(httpResponse.StatusCode, jsonResponse);
                    }
                }

                // Runs for both branches; SetStatusCode overwrites the status AddError stored, so
                // the HTTP status wins over an ErrorResponse's own StatusCode.
                response.JsonRequest = request.JsonRequest;
                response.JsonResponse = jsonResponse;
                response.SetStatusCode(httpResponse.StatusCode);
            }
            catch (ProviderException ex)
            {
                // The exception's own status is kept; JsonRequest and JsonResponse stay unset on
                // both failure paths.
                response.AddError(ex.StatusCode, ex);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a parse or build error, a network error or a timeout,
                // is reported as 412, so HasError() is true.
                response.AddError(HttpStatusCode.PreconditionFailed, ex);
            }

            return response;
        }

        private HttpClient BuildHttpClient<TRequest>(TRequest request, ProductInfoHeaderValue productNameVersionHeader)
            where TRequest : Request
        {
            // The client is named after the entry assembly, the same name used in the user agent,
            // so every request from this process uses one named client configuration.
            var httpClient = _clientFactory.CreateClient(productNameVersionHeader.Product.Name);
            return httpClient;
        }

        private HttpContent BuildContent<TRequest>(TRequest request, string jsonRequest)
            where TRequest : Request
        {
            // Stays null when the method is not listed or ContentType matches no case;
            // BuildHttpRequest then sends no body and leaves a GET URL unchanged.
            HttpContent content = null;

            // All five methods are listed, so any request with a known ContentType gets a body.
            // For GET it is turned into the query string, so a JSON GET carries its fields in
            // query form, as QueryString does, rather than its JSON text.
            var methodsWithContentBody = new[] { RequestMethod.GET, RequestMethod.POST, RequestMethod.PUT, RequestMethod.PATCH, RequestMethod.DELETE };

            if (request != null && methodsWithContentBody.Contains(request.Method))
            {
                switch (request.ContentType)
                {
                    case ContentType.Json:
                        // The ContentType member's Description text serves as the media type; for
                        // GET the content is later read back as the URL query, not sent.
                        content = new StringContent(request.Method == RequestMethod.GET ? request.GetQueryString() : jsonRequest, System.Text.Encoding.UTF8, request.ContentType.ToDescription());
                        break;
                    case ContentType.FormUrlEncoded:
                        content = new FormUrlEncodedContent(request.ToNameValueCollection());
                        break;
                    case ContentType.MultipartFormData:
                        // Throws InvalidOperationException for an unsuitable request, which
                        // RequestAsync reports as status 412.
                        content = BuildMultipartContent(request);
                        break;
                    case ContentType.QueryString:
                        // No media type is given, so StringContent's default text/plain applies
                        // when this is sent as a body.
                        content = new StringContent(request.GetQueryString());
                        break;
                    case ContentType.Text:
                        // Sends the serialized request text as it is, labeled with the Text
                        // member's description.
                        content = new StringContent(jsonRequest, System.Text.Encoding.UTF8, request.ContentType.ToDescription());
                        break;
                    default:
                        break;
                }
            }

            return content;
        }

        private static HttpContent BuildMultipartContent<TRequest>(TRequest request)
            where TRequest : Request
        {
            // Both checks throw before any content is built, and the retry policy does not handle
            // them, so a multipart request without a file fails as 412 without a network call.
            if (request is not IMultipartRequest multipart)
                throw new InvalidOperationException($"{request.GetType().Name} usa ContentType.MultipartFormData mas não implementa IMultipartRequest.");

            if (multipart.FileContent == null || multipart.FileContent.Length == 0)
                throw new InvalidOperationException($"{request.GetType().Name} não tem conteúdo de arquivo para enviar.");

            var multipartContent = new MultipartFormDataContent();

            var fileContent = new ByteArrayContent(multipart.FileContent);
            // Without a FileContentType the file part carries no Content-Type header of its own.
            if (!string.IsNullOrEmpty(multipart.FileContentType))
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(multipart.FileContentType);

            // The file part goes first, followed by the form fields in dictionary order.
            multipartContent.Add(fileContent, multipart.FileFieldName, multipart.FileName);

            if (multipart.FormFields != null)
            {
                foreach (var field in multipart.FormFields)
                {
                    // Null values are skipped, while empty strings are still sent as fields.
                    if (field.Value != null)
                        multipartContent.Add(new StringContent(field.Value, System.Text.Encoding.UTF8), field.Key);
                }
            }

            return multipartContent;
        }

        /// <summary>
        /// Async only because a GET reads its content back as text.
        /// </summary>
        private async Task<HttpRequestMessage> BuildHttpRequest(RequestMethod requestMethod, string resourceUrl, HttpContent content)
        {
            switch (requestMethod)
            {
                case RequestMethod.GET:
                    // Without content (an unrecognized ContentType) resourceUrl is kept as it is.
                    // Otherwise its text replaces any query already in resourceUrl. For example,
                    // form fields a=1 and b=2 give ?a=1&b=2.
                    var urlGet = content == null ? new UriBuilder(resourceUrl) : new UriBuilder(resourceUrl) { Query = await content.ReadAsStringAsync() };
                    // The content is not attached, so a GET never carries a body.
                    return new HttpRequestMessage(HttpMethod.Get, urlGet.ToString());
                case RequestMethod.POST:
                    return new HttpRequestMessage(HttpMethod.Post, resourceUrl) { Content = content };
                case RequestMethod.PUT:
                    return new HttpRequestMessage(HttpMethod.Put, resourceUrl) { Content = content };
                case RequestMethod.PATCH:
                    return new HttpRequestMessage(new HttpMethod("PATCH"), resourceUrl) { Content = content };
                case RequestMethod.DELETE:
                    return new HttpRequestMessage(HttpMethod.Delete, resourceUrl) { Content = content };
                default:
                    // Reached for an unlisted RequestMethod; the retry policy does not handle this
                    // exception, so RequestAsync reports it as 412.
                    throw new NotImplementedException("Request Method não reconhecido");
            }
        }

        private async Task<HttpResponseMessage> SendRequestAsync<TRequest>(TRequest request, CancellationToken cancellationToken)
            where TRequest : Request
        {
            // Serialized once, outside the retry loop, and reused for the Json or Text body of
            // every attempt.
            var jsonRequest = Consumer.Core.Json.JsonConverter.Serialize(request);
            var productNameVersionHeader = GetProductNameVersionHeader();
            var userAgentHeader = GetProductUserAgentHeader();
            var httpClient = BuildHttpClient(request, productNameVersionHeader);

            OnBeforeBuildRequest?.Invoke(request);

            // For example, a GET always qualifies, while a POST, PUT, PATCH or DELETE is retried
            // only when IsIdempotent is set.
            bool retryOnServerError = request.Method == RequestMethod.GET || request.IsIdempotent;

            var retryPolicy = BuildRetryPolicy(retryOnServerError, cancellationToken);
            return await retryPolicy.ExecuteAsync(async ct =>
            {
                // Content and message are rebuilt on each attempt because an HttpRequestMessage
                // can be sent only once.
                var content = BuildContent(request, jsonRequest);
                var httpRequestMessage = await BuildHttpRequest(request.Method, request.ResourceUrl, content);

                // Any default user agent is cleared; the assembly name and version then go first
                // and the fixed comment-style token second.
                httpRequestMessage.Headers.UserAgent.Clear();
                httpRequestMessage.Headers.UserAgent.Add(productNameVersionHeader);
                httpRequestMessage.Headers.UserAgent.Add(userAgentHeader);
                // Multipart requests ask for a JSON reply instead of a multipart one.
                var mediaTypeString = request.ContentType == ContentType.MultipartFormData
                    ? ContentType.Json.ToDescription()
                    : request.ContentType.ToDescription();
                httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(mediaTypeString));
                // Normally true, since SetAcceptLanguage never stores an unusable culture; the
                // header carries only the culture name, such as pt-BR.
                if (request.HasAcceptLanguage())
                    httpRequestMessage.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(request.AcceptLanguage.Name));
                
                if (request.HasAuthentication())
                {
                    // Only Basic and Bearer produce an Authorization header; Parse throws
                    // FormatException on malformed text, which ends as 412.
                    switch (request.Authentication.Type)
                    {
                        case AuthenticationType.Basic:
                        case AuthenticationType.Bearer:
                            httpRequestMessage.Headers.Authorization = AuthenticationHeaderValue.Parse(request.Authentication.ToString());
                            
                            if (request.Authentication is BearerAuthentication bearerAuthentication)
                            {
                                // GetJwtTokenClaimValue returns an empty string for a token it
                                // cannot read as a JWT, so such tokens skip the header below.
                                var tokenType = bearerAuthentication.Token.GetJwtTokenClaimValue("TokenType");
                                var identificador = bearerAuthentication.Token.GetJwtTokenClaimValue("sub");

                                if (!string.IsNullOrEmpty(tokenType) && !string.IsNullOrEmpty(identificador))
                                    request.AddHeader("X-Requested-With", $"id.{tokenType.ToLower()}.{identificador}");
                            }

                            break;
                    }
                }

                if (request.HasHeaders())
                {
                    foreach (var headerKey in request.Headers)
                    {
                        // Headers go in without validation; a header the collection refuses makes
                        // TryAddWithoutValidation return false and is skipped silently.
                        httpRequestMessage.Headers.TryAddWithoutValidation(headerKey.Key, headerKey.Value);
                    }
                }

                OnBeforeSendRequest?.Invoke(request, httpRequestMessage);

                // ct is the token the policy passes in, the caller's cancellationToken.
                return await httpClient.SendAsync(httpRequestMessage, ct);
            }, cancellationToken);
        }

        /// <summary>
        /// Política de retentativas aplicada às chamadas; os providers filhos podem sobrescrever
        /// este método para usar outra estratégia.
        /// </summary>
        /// <param name="retryOnServerError">
        /// <c>true</c> quando o método é GET ou foi marcado como idempotente. Se <c>false</c>,
        /// nenhuma falha é retentada: evita retentar POST/PATCH/PUT que pode ter tido efeito
        /// colateral antes de falhar.
        /// </param>
        protected virtual IAsyncPolicy<HttpResponseMessage> BuildRetryPolicy(bool retryOnServerError, CancellationToken cancellationToken)
        {
            // 4 tentativas totais (1 inicial + 3 retries) com backoff 0.2s/0.5s/1s
            // e jitter de até 100ms.
            var jitterer = new Random();
            // Jitter adds 0 to 99 ms, so the waits fall within 200 to 299, 500 to 599 and 1000 to
            // 1099 ms.
            var delays = new[] { 200, 500, 1000 }
                .Select(baseMs => TimeSpan.FromMilliseconds(baseMs + jitterer.Next(0, 100)));

            // A TaskCanceledException is retried only while the caller has not cancelled, which
            // covers HttpClient's own timeout. By status, 503 or 408 is retried but 429 is not.
            // After the last retry the final response goes back to RequestAsync, while a final
            // exception propagates and becomes 412 there.
            return Policy
                .Handle<HttpRequestException>(_ => retryOnServerError)
                .Or<TaskCanceledException>(_ => retryOnServerError && !cancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response =>
                    retryOnServerError && ((int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout))
                .WaitAndRetryAsync(
                    delays,
                    // Libera a HttpResponseMessage descartada em cada retry.
                    onRetry: (outcome, _) => outcome.Result?.Dispose());
        }

        /// <summary>
        /// Fixed second product token, sent after the name and version in the user agent.
        /// </summary>
        private ProductInfoHeaderValue GetProductUserAgentHeader()
        {
            var productVersionHeader = new ProductInfoHeaderValue("(+https://provider-client.example)");
            return productVersionHeader;
        }

        private ProductInfoHeaderValue GetProductNameVersionHeader()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var productVersionHeader = new ProductInfoHeaderValue(assembly.GetName().Name, assembly.GetName().Version.ToString());
            return productVersionHeader;
        }

        private EventId GetEventId(Request request, string type)
        {
            var eventId = new EventId(2, $"{type} => {request.Method} {request.ResourceUrl}");
            return eventId;
        }
    }
}
