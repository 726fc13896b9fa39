/*
 * Result wrapper that carries a typed value and an optional message.
 */
using Consumer.Abstractions.Operations;

namespace Consumer.Common.Responses
{
    public class ResponseInfo<T>: IResponseInfo<T>
    {
        public T Value { get; set; }

        public string Message { get; set; }
    }
}
