/*
 * Same shape as the max-attempts exception: a parameterless constructor, or a message with an
 * inner exception passed to the base class as InnerException.
 */
using System;

namespace Consumer.Abstractions.RetryPattern
{
    public class RetryNotTransientException : Exception
    {
        public RetryNotTransientException()
        {
        }
        public RetryNotTransientException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
