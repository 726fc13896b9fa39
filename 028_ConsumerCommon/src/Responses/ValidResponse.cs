/*
 * Boolean result with a message; it implements the interface directly rather than through
 * ResponseInfo<bool>.
 */
using Consumer.Abstractions.Operations;

namespace Consumer.Common.Responses
{
    public class ValidResponse: IResponseInfo<bool>
    {
        public bool Value { get; set; }

        public string Message { get; set; }
    }
}
