/*
 * Exception with a parameterless constructor and a message-plus-inner constructor; the latter
 * keeps the wrapped failure as InnerException through the base class.
 */
using System;

namespace Consumer.Abstractions.RetryPattern
{
    public class RetryMaxAttemptsException : Exception
    {
        public RetryMaxAttemptsException()
        {
        }
        public RetryMaxAttemptsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
