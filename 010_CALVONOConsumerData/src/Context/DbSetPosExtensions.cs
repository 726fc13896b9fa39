/*
 * Extension listing POS rows that are not soft-deleted, returned as a query the caller can refine.
 */
using CALVONO.Consumer.Data.Entities;
using System.Linq;
using System.Data.Entity;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetPosExtensions
    {

        public static IQueryable<POS> Listar(this IDbSet<POS> dbSet)
        {
            return dbSet.Where(e => e.DATADELETE == null);
        }
    }
}
