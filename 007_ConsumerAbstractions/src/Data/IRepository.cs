/*
 * Generic repository contract for entities that have a public parameterless constructor; the new()
 * constraint lets implementations construct instances for CreateNew and FindOrNew. NewCondition is
 * a settable predicate over entities, and Remove accepts either a key object or an entity.
 */
using System;
using System.Collections.Generic;

namespace Consumer.Abstractions.Data
{
    public interface IRepository<TEntity> where TEntity : class, new()
    {
        Func<TEntity, bool> NewCondition { get; set; }

        TEntity CreateNew();
        void Add(TEntity entity);
        void AddRange(IEnumerable<TEntity> entities);
        void Modify(TEntity entity);
        void Remove(object Id);
        void Remove(TEntity entity);
        void RemoveRange(IEnumerable<TEntity> entities);

        TEntity First();
        TEntity Find(object id);
        TEntity FindOrNew(object id);
        IEnumerable<TEntity> GetAll();
    }
}
