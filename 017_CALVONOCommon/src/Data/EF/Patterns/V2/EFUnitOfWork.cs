using System;
using System.Data.Entity;
using Consumer.Abstractions.Data.V2;

namespace CALVONO.Common.Data.EF.Patterns.V2
{
    /// <summary>
    /// Unit of work over one EF context. Transactions do not nest: only the caller that opened the
    /// transaction gets its id, and only that id commits or rolls it back; a StartTransaction while
    /// one is open returns null, and Commit/Rollback with any other id do nothing.
    /// </summary>
    public abstract class EFUnitOfWork<TContext> : IUnitOfWork where TContext : DbContext
    {
        private DbContextTransaction transacao;
        private string transacaoId;

        protected EFUnitOfWork(TContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public TContext Context { get; }

        public bool TransactionExists => transacao != null;

        public string StartTransaction()
        {
            if (TransactionExists)
                return null;

            transacao = Context.Database.BeginTransaction();
            transacaoId = Guid.NewGuid().ToString("N");
            return transacaoId;
        }

        public void CommitTransaction(string tranID)
        {
            if (!TransactionExists || tranID == null || tranID != transacaoId)
                return;

            try
            {
                transacao.Commit();
            }
            finally
            {
                Encerrar();
            }
        }

        public void RollbackTransaction(string tranID)
        {
            if (!TransactionExists || tranID == null || tranID != transacaoId)
                return;

            try
            {
                transacao.Rollback();
            }
            finally
            {
                Encerrar();
            }
        }

        private void Encerrar()
        {
            transacao.Dispose();
            transacao = null;
            transacaoId = null;
        }
    }
}
