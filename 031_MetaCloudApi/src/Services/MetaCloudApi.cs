/*
 * Client for the Graph API's WhatsApp endpoints: sending template messages, listing and creating
 * templates, and uploading media and template sample files. Every call builds an absolute request
 * URI from GraphApiAddress and sends it through one static HttpClient shared by all instances, and
 * timeouts surface as TimeoutException. SendMessageAsync reports HTTP failures in the object it
 * returns, while the other calls throw MetaApiException. Message and media calls use the phone
 * number id, template calls use the WABA id, and the sample upload takes an app id per call.
 */
using MetaCloud.Api.Exceptions;
using MetaCloud.Api.Models;
using MetaCloud.Api.Models.Request;
using MetaCloud.Api.Models.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MetaCloud.Api.Services
{
    public class MetaCloudApi
    {
        private const string DefaultGraphApiAddress = "https://graph.facebook.com/v24.0/";
        private const string TemplateFields = "id,name,status,category,language,parameter_format,components,rejected_reason";
        /// <summary>
        /// With 100 per page and at most 60 pages, GetAllTemplatesAsync reads at most 6,000
        /// templates.
        /// </summary>
        private const int TemplatesPerPage = 100;
        private const int MaxTemplatePages = 60;

        /// <summary>
        /// One client serves the whole process, so the two-minute timeout applies to every
        /// instance. Its BaseAddress does not decide the host, because each request carries an
        /// absolute URI built from GraphApiAddress.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient
        {
            BaseAddress = new Uri(DefaultGraphApiAddress),
            Timeout = TimeSpan.FromMinutes(2)
        };

        /// <summary>
        /// Drops null properties, so unset optional fields, such as a component's SubType, are left
        /// out of the JSON instead of being sent as null.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// Endereço base da Graph API (com a versão e a barra final); por padrão o público.
        /// </summary>
        public string GraphApiAddress { get; set; } = DefaultGraphApiAddress;

        private readonly string _token;
        private readonly string _phoneNumberId;
        private readonly string _wabaId;

        public MetaCloudApi(string token)
        {
            _token = token;
        }

        /// <summary>
        /// Sending and media uploads build their paths from the phone number id given here.
        /// </summary>
        public MetaCloudApi(string token, string phoneNumberId, string wabaId = null) : this(token)
        {
            _phoneNumberId = phoneNumberId;
            _wabaId = wabaId;
        }

        /// <summary>
        /// Constructor for template work only. Private, so a call with a token and one id takes the
        /// constructor above, with that id as the phone number id; template work alone passes a
        /// null phone number id there.
        /// </summary>
        private MetaCloudApi(string token, string wabaId) : this(token)
        {
            _wabaId = wabaId;
        }

        public async Task<WhatsAppMessageResponse> SendMessageAsync(WhatsAppMessageRequest request, CancellationToken cancellationToken)
        {
            // A relative path that CreateRequest resolves against GraphApiAddress. For example,
            // phone number id 123 gives GraphApiAddress followed by "123/messages".
            var url = $"{_phoneNumberId}/messages";
            // Disposing the request also disposes its JSON content, and the response is disposed
            // once its body has been read.
            using (var message = CreateRequest(HttpMethod.Post, url, ToJsonContent(request)))
            using (var response = await SendWithTimeoutAsync(message, cancellationToken).ConfigureAwait(false))
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Failures are returned rather than thrown: Success is false, StatusCode holds the
                // numeric code such as "400", and Error includes the raw body. Timeouts and
                // cancellation still throw from SendWithTimeoutAsync.
                if (!response.IsSuccessStatusCode)
                {
                    return new WhatsAppMessageResponse
                    {
                        Success = false,
                        StatusCode = ((int)response.StatusCode).ToString(),
                        Error = $"Não foi possível enviar a mensagem via Meta Cloud API: {content} - StatusCode: {response.StatusCode}"
                    };
                }

                var result = JsonConvert.DeserializeObject<WhatsAppMessageResponse>(content);
                result.Success = true;
                return result;
            }
        }

        public async Task<WhatsAppTemplatesResponse> GetAllTemplatesAsync(CancellationToken cancellationToken)
        {
            var templates = new List<WhatsAppTemplate>();
            // The first page's path is relative. Later pages come from Paging.Next, and new
            // Uri(base, url) leaves an absolute Next unchanged.
            var url = $"{_wabaId}/message_templates?fields={TemplateFields}&limit={TemplatesPerPage}";
            var pagina = 0;

            // Stops when there is no next page or after MaxTemplatePages requests, whichever comes
            // first. An error on any page throws, and the pages already read are lost.
            while (pagina < MaxTemplatePages && !string.IsNullOrEmpty(url))
            {
                var resposta = await SendAsync<WhatsAppTemplatesResponse>(HttpMethod.Get, url, null, cancellationToken).ConfigureAwait(false);
                if (resposta?.Templates != null)
                {
                    templates.AddRange(resposta.Templates);
                }

                url = resposta?.Paging?.Next;
                pagina++;
            }

            // Paging is left unset on the merged result, since the loop has already followed it.
            return new WhatsAppTemplatesResponse { Templates = templates };
        }

        public Task<CreateTemplateResponse> CreateTemplateAsync(CreateTemplateRequest request, CancellationToken cancellationToken)
        {
            return SendAsync<CreateTemplateResponse>(HttpMethod.Post, $"{_wabaId}/message_templates", ToJsonContent(request), cancellationToken);
        }

        public async Task<string> UploadMediaAsync(byte[] content, string contentType, string fileName, CancellationToken cancellationToken)
        {
            var file = new ByteArrayContent(content);
            file.Headers.ContentType = new MediaTypeHeaderValue(contentType);

            // Multipart fields: the product name, the MIME type repeated as "type", and the bytes
            // under "file" with the given file name.
            var form = new MultipartFormDataContent
            {
                { new StringContent("whatsapp"), "messaging_product" },
                { new StringContent(contentType), "type" },
                { file, "file", fileName }
            };

            var resposta = await SendAsync<UploadMediaResponse>(HttpMethod.Post, $"{_phoneNumberId}/media", form, cancellationToken).ConfigureAwait(false);
            return resposta.Id;
        }

        public async Task<string> UploadTemplateSampleAsync(string appId, byte[] content, string contentType, string fileName, CancellationToken cancellationToken)
        {
            // Step one opens an upload session on the app. The file name and MIME type are
            // URL-escaped, and file_length is the byte count, for example 2048 for a 2,048-byte
            // file.
            var url = $"{appId}/uploads?file_name={Uri.EscapeDataString(fileName)}&file_length={content.Length}&file_type={Uri.EscapeDataString(contentType)}";
            var sessao = await SendAsync<UploadSessionResponse>(HttpMethod.Post, url, null, cancellationToken).ConfigureAwait(false);

            // Step two posts the bytes to the session id appended to GraphApiAddress, so the
            // trailing slash matters here too. This request uses the OAuth scheme instead of
            // Bearer and sends the whole file from offset 0 in one post.
            using (var request = new HttpRequestMessage(HttpMethod.Post, new Uri(GraphApiAddress + sessao.Id)))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("OAuth", _token);
                request.Headers.Add("file_offset", "0");
                request.Content = new ByteArrayContent(content);

                var resposta = await ReadResponseAsync<UploadHandleResponse>(request, cancellationToken).ConfigureAwait(false);
                return resposta.Handle;
            }
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, string url, HttpContent content)
        {
            // Resolving a relative path against a base that ends in a slash appends the path.
            // Without the slash, the base's last segment, the version, would be replaced. An
            // absolute url, such as a paging link, is used as it is.
            return new HttpRequestMessage(method, new Uri(new Uri(GraphApiAddress), url))
            {
                Content = content,
                Headers = { Authorization = new AuthenticationHeaderValue("Bearer", _token) }
            };
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string url, HttpContent content, CancellationToken cancellationToken)
        {
            using (var request = CreateRequest(method, url, content))
            {
                return await ReadResponseAsync<T>(request, cancellationToken).ConfigureAwait(false);
            }
        }

        private static async Task<HttpResponseMessage> SendWithTimeoutAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                return await Http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException exception) when (!cancellationToken.IsCancellationRequested)
            {
                // HttpClient reports its own timeout as TaskCanceledException. When the caller's
                // token was not cancelled, the timeout is the cause, so it is rethrown as
                // TimeoutException naming the limit (120 seconds). Cancellation by the caller
                // passes through unchanged.
                throw new TimeoutException($"A Meta não respondeu em {Http.Timeout.TotalSeconds:0} segundos.", exception);
            }
        }

        private static async Task<T> ReadResponseAsync<T>(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            using (var response = await SendWithTimeoutAsync(request, cancellationToken).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    // Any non-2xx status throws, with the Graph API error parsed when the body
                    // allows it.
                    throw MetaApiException.FromResponse(response.StatusCode, body);
                }

                return JsonConvert.DeserializeObject<T>(body);
            }
        }

        private static StringContent ToJsonContent(object body)
        {
            // Produces UTF-8 JSON with nulls dropped. Every JSON body this client sends goes
            // through here.
            return new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
        }
    }
}
