using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Consumer.Abstractions.Data.V2;
using Consumer.Abstractions.Data.V2.Repositories;

namespace CALVONO.Common.Data.EF.Patterns.V2.Repositories
{
    /// <summary>Repository over an EF context shared with its unit of work.</summary>
    public abstract class EFRepository<TContext> : IRepository where TContext : DbContext
    {
        protected EFRepository(TContext context)
        {
            Db = context ?? throw new ArgumentNullException(nameof(context));
        }

        protected TContext Db { get; }

        protected int SaveChanges()
        {
            return Db.SaveChanges();
        }
    }

    /// <summary>Repository of one entity set.</summary>
    public abstract class EFEntityRepository<TEntity, TContext> : EFRepository<TContext>, IEntityRepository<TEntity>
        where TEntity : class, new()
        where TContext : DbContext
    {
        protected EFEntityRepository(TContext context) : base(context)
        {
        }

        protected DbSet<TEntity> Set => Db.Set<TEntity>();

        /// <summary>The same set, under the name the repositories read it by.</summary>
        protected DbSet<TEntity> dbSet => Set;

        /// <summary>The query with the options applied: includes, and no tracking unless asked for.</summary>
        protected IQueryable<TEntity> Query(ISelectOptions options)
        {
            IQueryable<TEntity> query = Set;

            if (options is EFSelectOptions<TEntity> ef)
            {
                foreach (var include in ef.Includes)
                    query = query.Include(include);
                foreach (var caminho in ef.IncludeProperties)
                    query = query.Include(caminho);
            }

            return options != null && options.TrackEntity ? query : query.AsNoTracking();
        }

        public TEntity GetFirst(ISelectOptions options = null)
        {
            return Query(options).FirstOrDefault();
        }

        public IEnumerable<TEntity> List()
        {
            return Query(null).ToList();
        }
    }
}
