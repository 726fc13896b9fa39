/*
 * Operation outcome states, with None as the default value 0.
 */
namespace Consumer.Abstractions.Operations
{
    public enum OperationStatus
    {
        None,
        Success,
        Error,
        Abort
    }
}
