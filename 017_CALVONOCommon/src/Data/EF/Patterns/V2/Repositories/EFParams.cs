using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Consumer.Abstractions.Data.V2;

namespace CALVONO.Common.Data.EF.Patterns.V2.Repositories
{
    /// <summary>
    /// How an EF query loads its records: tracked or not (default: not), and which navigation
    /// properties come along, as expressions or as dotted property paths.
    /// </summary>
    public class EFSelectOptions<TEntity> : ISelectOptions where TEntity : class
    {
        public EFSelectOptions()
        {
        }

        public EFSelectOptions(bool trackEntity)
        {
            TrackEntity = trackEntity;
        }

        public bool TrackEntity { get; set; }

        public List<Expression<Func<TEntity, object>>> Includes { get; } = new List<Expression<Func<TEntity, object>>>();

        public List<string> IncludeProperties { get; } = new List<string>();
    }

    /// <summary>Records that match <see cref="Filter"/> (all records when it is null).</summary>
    public class EFFilterParam<TEntity> : IFilterParam where TEntity : class
    {
        public Expression<Func<TEntity, bool>> Filter { get; set; }

        public EFSelectOptions<TEntity> SelectOptions { get; set; } = new EFSelectOptions<TEntity>();
    }

    /// <summary>Filter plus order and page of an EF listing.</summary>
    public class EFSelectParam<TEntity> : EFFilterParam<TEntity>, ISelectParam where TEntity : class
    {
        public Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> Order { get; set; }

        public int? Skip { get; set; }

        public int? Take { get; set; }
    }
}
