/*
 * Transactions are keyed by the id StartTransaction returns, and the read-only TransactionExists
 * reports whether a transaction is open.
 */
namespace Consumer.Abstractions.Data.V2
{
    public interface IUnitOfWork
    {
        bool TransactionExists { get; }
        string StartTransaction();
        void CommitTransaction(string tranID);
        void RollbackTransaction(string tranID);
    }
}
