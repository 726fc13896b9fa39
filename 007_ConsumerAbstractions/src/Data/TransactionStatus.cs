/*
 * Four transaction states, with None as the default value 0.
 */
namespace Consumer.Abstractions.Data
{
    public enum TransactionStatus
    {
        None,
        Started,
        AlreadyStarted,
        Error
    }
}
