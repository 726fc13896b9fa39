/*
 * Exception that carries an HTTP status; BaseService.RequestAsync catches it and records that
 * status and its message on the response.
 */
using System;
using System.Net;

namespace Consumer.Providers.Application.Exceptions
{
    public class ProviderException : Exception
    {
        public ProviderException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public ProviderException() { }

        public HttpStatusCode StatusCode { get; set; }
    }
}
