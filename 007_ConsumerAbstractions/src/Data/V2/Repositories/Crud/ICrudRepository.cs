/*
 * Keyed CRUD repository built on IEntityRepository. Find takes a TKey, optionally with a track
 * flag or select options. Select, Count, Exists and FindFirst work from parameter objects, and
 * Select<TDest> also takes a mapper from TEntity to TDest. Add returns the key, while Modify and
 * Remove return an int.
 */
using System.Collections.Generic;

namespace Consumer.Abstractions.Data.V2.Repositories.Crud
{
    public interface ICrudRepository<TEntity, TKey> : IEntityRepository<TEntity> where TEntity : class, new()
    {
        TEntity Find(TKey id);
        TEntity Find(TKey id, bool track);
        TEntity Find(TKey id, ISelectOptions options);
        TEntity FindFirst(IFilterParam param);

        IEnumerable<TEntity> Select(ISelectParam param);
        IEnumerable<TDest> Select<TDest>(ISelectParam param, System.Func<TEntity, TDest> mapper);
        int Count(IFilterParam param);
        bool Exists(IFilterParam param);
        TKey Add(TEntity entity);
        int Modify(TEntity entity);
        int Remove(TKey id);
    }
}
