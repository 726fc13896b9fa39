using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Consumer.Abstractions.Data.V2;

namespace CALVONO.Common.Data.Command.Patterns.V2
{
    /// <summary>
    /// Unit of work over one ADO.NET connection made from the connection string; the command
    /// repositories share it. Transactions do not nest, as in EFUnitOfWork: only the caller that
    /// opened the transaction gets its id and only that id commits or rolls it back. A connection
    /// opened for the transaction is closed again when it ends.
    /// The repositories create their commands from the connection without setting a transaction,
    /// so the connection is enlisted in a System.Transactions transaction rather than given a
    /// local one: the provider runs every command of an enlisted connection in it.
    /// </summary>
    public abstract class CmdUnitOfWork<TConnection> : IUnitOfWork, IDisposable where TConnection : DbConnection, new()
    {
        private CommittableTransaction transacao;
        private string transacaoId;
        private bool fecharAoEncerrar;
        private bool disposed;

        protected CmdUnitOfWork(string connectionString)
        {
            ConnectionString = connectionString;
            Connection = new TConnection { ConnectionString = connectionString };
        }

        public string ConnectionString { get; }

        public TConnection Connection { get; }

        public bool TransactionExists => transacao != null;

        public string StartTransaction()
        {
            if (TransactionExists)
                return null;

            fecharAoEncerrar = Connection.State != ConnectionState.Open;
            if (fecharAoEncerrar)
                Connection.Open();

            transacao = new CommittableTransaction();
            try
            {
                Connection.EnlistTransaction(transacao);
            }
            catch
            {
                transacao.Dispose();
                transacao = null;
                if (fecharAoEncerrar)
                    Connection.Close();
                throw;
            }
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

            if (fecharAoEncerrar)
                Connection.Close();
            fecharAoEncerrar = false;
        }

        /// <summary>An open transaction is rolled back; the connection is closed and released.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed || !disposing)
                return;

            try
            {
                if (TransactionExists)
                    RollbackTransaction(transacaoId);
            }
            finally
            {
                Connection.Dispose();
                disposed = true;
            }
        }
    }
}
