/*
 * An exception that carries an HTTP status code beside its message; the parameterless constructor
 * leaves StatusCode at its zero default.
 */
using System;
using System.Net;

namespace Consumer.PaymentHub.Provider.Exceptions
{
	public class PaymentHubException : Exception
	{
        public HttpStatusCode StatusCode { get; set; }
        public PaymentHubException(HttpStatusCode statusCode, string message) : base(message)
		{
            this.StatusCode = statusCode;
        }
        public PaymentHubException() { }
    }

	
}
