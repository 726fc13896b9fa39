/*
 * Turns a failed Graph API reply into an exception that keeps the HTTP status, the parsed error
 * object if the body holds one, and the raw body. FromResponse parses the body first, and
 * MontarMensagem then builds the message from whatever parsing produced.
 */
using MetaCloud.Api.Models.Response;
using Newtonsoft.Json;
using System;
using System.Net;

namespace MetaCloud.Api.Exceptions
{
    public class MetaApiException : Exception
    {
        public MetaApiException(HttpStatusCode statusCode, MetaApiError error, string responseBody) : base(MontarMensagem(statusCode, error, responseBody))
        {
            StatusCode = statusCode;
            Error = error;
            ResponseBody = responseBody;
        }

        public HttpStatusCode StatusCode { get; }

        public MetaApiError Error { get; }

        public string ResponseBody { get; }

        public static MetaApiException FromResponse(HttpStatusCode statusCode, string responseBody)
        {
            MetaApiError error = null;
            try
            {
                // A body that is not JSON throws JsonException, which is swallowed so that error
                // stays null. An empty body deserializes to null and takes the same path, so the
                // message falls back to the raw body.
                error = JsonConvert.DeserializeObject<MetaApiErrorResponse>(responseBody)?.Error;
            }
            catch (JsonException)
            {
            }

            return new MetaApiException(statusCode, error, responseBody);
        }

        private static string MontarMensagem(HttpStatusCode statusCode, MetaApiError error, string responseBody)
        {
            if (error == null)
            {
                return $"Meta Cloud API respondeu {(int)statusCode}: {responseBody}";
            }

            // Example: status 400 with code 100 and no subcode gives "respondeu 400 (code 100,
            // subcode ): ...", because a null int? prints as empty.
            return $"Meta Cloud API respondeu {(int)statusCode} (code {error.Code}, subcode {error.ErrorSubcode}): {error.Message} [fbtrace_id {error.FbTraceId}]";
        }
    }
}
