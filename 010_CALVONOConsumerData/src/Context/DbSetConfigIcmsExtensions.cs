using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;
using System.Data.Entity;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetConfigIcmsExtensions
    {
        /// <summary>
        ///     Método que traz os CONFIGICMS do dbSet ordenados pelo nome.
        /// </summary>
        /// <param name="dbSet">Dbset dos configIcms.</param>
        private static IQueryable<CONFIGICMS> Listar(this IDbSet<CONFIGICMS> dbSet)
        {
            if (dbSet == null)
            {
                throw new ArgumentNullException("set");
            }

            return dbSet.OrderBy(p => p.NOME);
        }
    }
}
