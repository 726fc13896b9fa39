using System.Data;
using Microsoft.EntityFrameworkCore.Storage;

namespace ComandaApp.Domain.Repositories.Base;

/// <summary>
/// Owns the transaction and change tracking for repository writes. AddAsync and
/// AddWithoutCommitAsync differ only in whether a commit follows. Batch inserts should use the
/// second and commit once. Disposing it ends any open transaction scope.
/// </summary>
public interface IUnitOfWork : IDisposable
{
    /// <summary>
    /// Inicia uma nova transação, criando um savepoint implícito para UPDATE/DELETE.
    /// </summary>
    Task<IDbContextTransaction> BeginTransactionAsync(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted);

    /// <summary>
    /// Confirma (commit) a transação atual.
    /// </summary>
    Task CommitAsync();

    /// <summary>
    /// Desfaz (rollback) a transação atual, revertendo suas alterações.
    /// Projeta UPDATE/DELETE para o estado da transação.
    /// </summary>
    Task RollbackAsync();

    /// <summary>
    /// Adiciona uma entidade ao contexto.
    /// </summary>
    Task<T> AddAsync<T>(T entity) where T : class;

    /// <summary>
    /// Adiciona uma entidade ao contexto SEM dar commit.
    /// Útil para inserts rápidos que serão commitados em batch depois.
    /// </summary>
    Task<T> AddWithoutCommitAsync<T>(T entity) where T : class;

    /// <summary>
    /// Atualiza uma entidade no contexto.
    /// </summary>
    Task UpdateAsync<T>(T entity) where T : class;

    /// <summary>
    /// Remove uma entidade do contexto.
    /// </summary>
    Task DeleteAsync<T>(T entity) where T : class;

    /// <summary>
    /// Salva as mudanças na transação atual sem confirmar a transação.
    /// </summary>
    Task SaveChangesAsync();

    /// <summary>
    /// Limpa o ChangeTracker, removendo todas as entidades rastreadas.
    /// Usado em jobs para economizar memória e evitar conflitos de tracking.
    /// </summary>
    void ClearTracking();

    /// <summary>
    /// Verifica se uma entidade está sendo rastreada pelo ChangeTracker.
    /// </summary>
    bool IsTracked<T>(T entity) where T : class;
}
