/*
 * Base class for most response types here: it holds the HTTP status and the error text, and keeps
 * the raw request and response JSON out of serialization.
 */
using System;
using System.Net;
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class Response
    {
        [JsonIgnore]
        public string JsonRequest { get; set; }

        [JsonIgnore]
        public string JsonResponse { get; set; }

        public HttpStatusCode StatusCode { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Any status of 400 or more counts as an error, so 404 gives true and 204 gives false; a
        /// StatusCode that was never set is 0 and reads as no error.
        /// </summary>
        public bool HasError()
            => (int)StatusCode >= 400;

        public void AddError(HttpStatusCode statusCode, Exception exception)
        {
            StatusCode = statusCode;
            ErrorMessage = exception.Message;
        }

        public void AddError(HttpStatusCode statusCode, string message)
        {
            StatusCode = statusCode;
            ErrorMessage = message;
        }
    }
}
