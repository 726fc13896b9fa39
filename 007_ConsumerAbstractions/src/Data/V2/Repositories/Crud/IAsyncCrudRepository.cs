/*
 * Internal async counterpart of ICrudRepository that also inherits all of its synchronous members.
 * Each call returns a Task of the matching result: the new key from AddAsync, an int from
 * ModifyAsync and RemoveAsync. Being internal, it is visible only inside this assembly.
 */
using System.Threading.Tasks;

namespace Consumer.Abstractions.Data.V2.Repositories.Crud
{
    internal interface IAsyncCrudRepository<TEntity, TKey> : ICrudRepository<TEntity, TKey> where TEntity : class, new()
    {
        Task<TEntity> FindAsync(TKey id);
        Task<TEntity> FindAsync(TKey id, ISelectOptions options);
        Task<TEntity> FindFirstAsync(IFilterParam param);
        Task<int> CountAsync(IFilterParam param);
        Task<bool> ExistsAsync(IFilterParam param);
        Task<TKey> AddAsync(TEntity entity);
        Task<int> ModifyAsync(TEntity entity);
        Task<int> RemoveAsync(TKey id);
    }
}
