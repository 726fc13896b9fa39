using System;
using System.Net;

namespace Consumer.Core.Providers.Exceptions
{
    public class ProviderException : Exception
    {
        /// <summary>
        /// Provider exception
        /// </summary>
        /// <param name="statusCode">StatusCode</param>
        /// <param name="message">Message</param>
        public ProviderException(HttpStatusCode statusCode, string message) : base(message)
        {
            // The parameterless constructor leaves this at 0, which is not an error status.
            StatusCode = statusCode;
        }

        /// <summary>
        /// Provider exception
        /// </summary>
        public ProviderException() { }

        public HttpStatusCode StatusCode { get; set; }
    }

}
