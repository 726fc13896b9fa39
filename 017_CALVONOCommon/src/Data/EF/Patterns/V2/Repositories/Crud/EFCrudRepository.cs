using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using Consumer.Abstractions.Data.V2;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud
{
    /// <summary>
    /// Create, read, update and delete of one entity by its key. Each write is saved at once and
    /// returns what the context reports; the key of a record is matched by <see cref="GetExpression"/>.
    /// </summary>
    public abstract class EFCrudRepository<TEntity, TKey, TContext> : EFEntityRepository<TEntity, TContext>, ICrudRepository<TEntity, TKey>
        where TEntity : class, new()
        where TContext : DbContext
    {
        protected EFCrudRepository(TContext context) : base(context)
        {
        }

        /// <summary>Tells a record that was never stored (e.g. CODIGO 0).</summary>
        public Func<TEntity, bool> NewCondition { get; set; }

        protected abstract Expression<Func<TEntity, bool>> GetExpression(TKey id);

        public TEntity Find(TKey id) => Find(id, false);

        public TEntity Find(TKey id, bool track) => Find(id, new EFSelectOptions<TEntity>(track));

        public TEntity Find(TKey id, ISelectOptions options)
        {
            return Query(options).FirstOrDefault(GetExpression(id));
        }

        public TEntity FindFirst(IFilterParam param)
        {
            return Filtrar(param).FirstOrDefault();
        }

        public IEnumerable<TEntity> Select(ISelectParam param)
        {
            var query = Filtrar(param);

            if (param is EFSelectParam<TEntity> ef && ef.Order != null)
                query = ef.Order(query);
            if (param?.Skip != null)
                query = query.Skip(param.Skip.Value);
            if (param?.Take != null)
                query = query.Take(param.Take.Value);

            return query.ToList();
        }

        public IEnumerable<TDest> Select<TDest>(ISelectParam param, Func<TEntity, TDest> mapper)
        {
            return Select(param).Select(mapper).ToList();
        }

        public int Count(IFilterParam param) => Filtrar(param).Count();

        public bool Exists(IFilterParam param) => Filtrar(param).Any();

        public TKey Add(TEntity entity)
        {
            Set.Add(entity);
            try
            {
                SaveChanges();
            }
            catch
            {
                // A refused record leaves the context, or every later save would fail with it.
                Db.Entry(entity).State = EntityState.Detached;
                throw;
            }

            var chave = ((IObjectContextAdapter)Db).ObjectContext.ObjectStateManager.GetObjectStateEntry(entity).EntityKey;
            return (TKey)chave.EntityKeyValues[0].Value;
        }

        public int Modify(TEntity entity)
        {
            var entry = Db.Entry(entity);
            if (entry.State == EntityState.Detached)
            {
                // A copy read without tracking while the context tracks the same record (e.g. one
                // added earlier): its values go onto the tracked one.
                var contexto = ((IObjectContextAdapter)Db).ObjectContext;
                var conjunto = contexto.CreateObjectSet<TEntity>().EntitySet;
                var chave = contexto.CreateEntityKey(conjunto.EntityContainer.Name + "." + conjunto.Name, entity);
                if (contexto.ObjectStateManager.TryGetObjectStateEntry(chave, out var rastreada))
                {
                    entry = Db.Entry((TEntity)rastreada.Entity);
                    entry.CurrentValues.SetValues(entity);
                }
                else
                    entry.State = EntityState.Modified;
            }

            // A tracked record with no value changed is not written again; it still counts as the
            // one row an UPDATE with the same values reports, so callers do not take it as lost.
            return entry.State == EntityState.Unchanged ? Math.Max(SaveChanges(), 1) : SaveChanges();
        }

        public int Remove(TKey id)
        {
            var entity = Set.FirstOrDefault(GetExpression(id));
            if (entity == null)
                return 0;

            Set.Remove(entity);
            return SaveChanges();
        }

        private IQueryable<TEntity> Filtrar(IFilterParam param)
        {
            var ef = param as EFFilterParam<TEntity>;
            if (param != null && ef == null)
                throw new ArgumentException($"Filtro {param.GetType().Name} não serve ao repositório de {typeof(TEntity).Name}.", nameof(param));

            var query = Query(ef?.SelectOptions);
            return ef?.Filter != null ? query.Where(ef.Filter) : query;
        }
    }
}
