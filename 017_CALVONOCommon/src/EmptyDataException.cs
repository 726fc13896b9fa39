/*
 * Exception with no extra data, built with or without a message.
 */
using System;

namespace CALVONO.Common
{
    public class EmptyDataException : Exception
    {
        public EmptyDataException() { }
        public EmptyDataException(string message) : base(message) { }
    }
}
