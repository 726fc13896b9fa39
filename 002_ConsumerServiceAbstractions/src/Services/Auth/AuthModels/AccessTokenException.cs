/*
 * Exception type with an optional message, so callers can catch this failure by its type apart
 * from other exceptions.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Auth.AuthModels
{
    public class AccessTokenException : Exception
    {
        public AccessTokenException()
        {
        }

        public AccessTokenException(string message) : base(message)
        {
        }
    }
}
