using System.Data;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Exception;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace ComandaApp.Infrastructure.Repositories.Base
{
    /// <summary>
    /// Holds at most one transaction at a time. Both CommitAsync and RollbackAsync always clear the
    /// transaction, even when they fail, so BeginTransactionAsync can be called again afterwards.
    /// </summary>
    public class UnitOfWork : IUnitOfWork, IDisposable
    {
        /// <summary>
        /// Contexto atual do Entity Framework.
        /// </summary>
        private readonly DbContext _context;
        /// <summary>
        /// Transação em andamento, caso exista.
        /// </summary>
        private IDbContextTransaction? _transaction;

        /// <summary>
        /// Construtor que recebe o DbContext.
        /// </summary>
        /// <param name="context">Instância do DbContext</param>
        public UnitOfWork(DbContext context)
        {
            _context = context;
            _transaction = null;
        }

        /// <summary>
        /// Inicia uma nova transação assíncrona.
        /// </summary>
        /// <param name="isolationLevel">Nível de isolamento desejado (padrão: ReadCommitted)</param>
        /// <exception cref="InvalidOperationException">Se já existir uma transação ativa</exception>
        public async Task<IDbContextTransaction> BeginTransactionAsync(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            // Nested transactions are refused. Each one has to be ended by CommitAsync or
            // RollbackAsync before another begins.
            if (_transaction != null)
            {
                throw new InvalidOperationException(ResourceErrorMessages.TRANSACTION_ALREADY_ACTIVE);
            }

            _transaction = await _context.Database.BeginTransactionAsync(isolationLevel);
            return _transaction;
        }

        /// <summary>
        /// Confirma (commita) a transação atual de forma assíncrona.
        /// </summary>
        /// <exception cref="InvalidOperationException">Se não houver transação ativa</exception>
        public async Task CommitAsync()
        {
            if (_transaction == null)
            {
                // Committing without a transaction is an error, whereas RollbackAsync with none is
                // a no-op. This lets catch blocks call RollbackAsync unconditionally.
                throw new InvalidOperationException(ResourceErrorMessages.ROLLBACK_NO_ACTIVE_CONFIRM);
            }

            try
            {
                await _transaction.CommitAsync();
            }
            finally
            {
                // Disposal runs even when the commit throws, so a failed commit leaves no
                // transaction held. The caller must not call RollbackAsync expecting to undo it.
                await _transaction.DisposeAsync();
                _transaction = null;
            }
        }

        
        /// <summary>
        /// Cancela (rollback) a transação atual de forma assíncrona.
        /// </summary>
        public async Task RollbackAsync()
        {
            if (_transaction == null) return;
            
            try
            {
                await _transaction.RollbackAsync();
            }
            finally
            {
                await _transaction.DisposeAsync();
                _transaction = null;
            }
        }

        /// <summary>
        /// Limpa o ChangeTracker do Entity Framework.
        /// Deve ser chamado após confirmar uma transação para liberar memória
        /// e evitar comportamentos inesperados em operações subsequentes.
        /// </summary>
        public void ClearTracking()
        {
            _context.ChangeTracker.Clear();
        }

        /// <summary>
        /// Adiciona uma nova entidade ao contexto.
        /// </summary>
        /// <typeparam name="T">Tipo da entidade</typeparam>
        /// <param name="entity">Entidade a ser adicionada</param>
        public async Task<T> AddAsync<T>(T entity) where T : class
        {
            // Only marks the entity as Added. Nothing reaches the database until SaveChangesAsync
            // runs, which makes this behave the same as AddWithoutCommitAsync.
            var result = await _context.Set<T>().AddAsync(entity);
            return result.Entity;
        }

        /// <summary>
        /// Adiciona uma entidade sem salvar (commit). Útil para operações em lote dentro de transação.
        /// </summary>
        /// <typeparam name="T">Tipo da entidade</typeparam>
        /// <param name="entity">Entidade a ser adicionada</param>
        public async Task<T> AddWithoutCommitAsync<T>(T entity) where T : class
        {
            var result = await _context.Set<T>().AddAsync(entity);
            return result.Entity;
        }

        /// <summary>
        /// Método para atualizar uma entidade no contexto.
        /// </summary>
        /// <typeparam name="T">Tipo da entidade</typeparam>
        /// <param name="entity">Entidade a ser atualizada</param>
        public Task UpdateAsync<T>(T entity) where T : class
        {
            // Update marks the whole graph as Modified, so every column is written, not only the
            // ones that changed.
            _context.Set<T>().Update(entity);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Salva as alterações pendentes no banco de dados de forma assíncrona.
        /// </summary>
        public async Task SaveChangesAsync()
        {
            await _context.SaveChangesAsync();
        }


        public Task<IDbContextTransaction> BeginTransactionAsync()
        {
            return BeginTransactionAsync(IsolationLevel.ReadCommitted);
        }

        public Task DeleteAsync<T>(T entity) where T : class
        {
            _context.Set<T>().Remove(entity);
            return Task.CompletedTask;
        }

        public bool IsTracked<T>(T entity) where T : class
        {
            return _context.ChangeTracker.Entries<T>().Any(e => ReferenceEquals(e.Entity, entity));
        }

            /// <summary>
        /// Libera os recursos da transação e do contexto.
        /// </summary>
        public void Dispose()
        {
            _transaction?.Dispose();
            // This also disposes the injected DbContext, so the context must not be shared with
            // another owner that outlives this unit of work.
            _context?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
