/*
 * Adds a query helper that returns every COMPLEMENTOS row ordered alphabetically by DESCRICAO,
 * still deferred as an IQueryable.
 */
using System.Data.Entity;
using System.Linq;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetComplementosExtensions
    {
        public static IQueryable<COMPLEMENTOS> Listar(this IDbSet<COMPLEMENTOS> dbSet)
            => dbSet.OrderBy(e => e.DESCRICAO);
    }
}
