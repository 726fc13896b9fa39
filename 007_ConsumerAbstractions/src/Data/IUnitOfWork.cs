/*
 * Transactions are addressed by the string id that StartTransaction returns, which is passed back
 * to commit or roll back.
 */
namespace Consumer.Abstractions.Data
{
    public interface IUnitOfWork
    {
        string StartTransaction();
        void CommitTransaction(string tranID);
        void RollbackTransaction(string tranID);
    }
}
