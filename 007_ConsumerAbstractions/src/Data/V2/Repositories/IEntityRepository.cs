/*
 * Base entity repository that adds GetFirst, whose select options default to null, and List.
 */
using System.Collections.Generic;

namespace Consumer.Abstractions.Data.V2.Repositories
{
    public interface IEntityRepository<TEntity> : IRepository where TEntity : class, new()
    {
        TEntity GetFirst(ISelectOptions options = null);
        IEnumerable<TEntity> List();
    }
}
