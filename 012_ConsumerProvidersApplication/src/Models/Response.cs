/*
 * Result of a provider call that BaseService fills in: the serialized request, the raw response
 * text, the status code and any error message.
 */
using System;
using System.Net;
using System.Text.Json.Serialization;

namespace Consumer.Providers.Application.Models
{
    public class Response
    {
        [JsonIgnore]
        public string JsonRequest { get; set; }

        [JsonIgnore]
        public string JsonResponse { get; set; }

        public HttpStatusCode StatusCode { get; private set; }

        public string ErrorMessage { get; set; }

        public Response() { }

        public bool HasError()
        {
            // Statuses of 400 and above count as errors; the default status 0 of an untouched
            // response does not.
            return StatusCode >= HttpStatusCode.BadRequest;
        }

        public void SetStatusCode(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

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
