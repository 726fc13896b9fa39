/*
 * A response whose value is an OperationStatus, reusing ResponseInfo's value and message.
 */
using Consumer.Abstractions.Operations;

namespace Consumer.Common.Responses
{
    public class ResponseStatus: ResponseInfo<OperationStatus>
    {
    }
}
