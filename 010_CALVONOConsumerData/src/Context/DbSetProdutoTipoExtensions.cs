/*
 * Query filters for product types based on fixed CODIGO values.
 */
using CALVONO.Consumer.Data.Entities;
using System.Linq;
using System.Data.Entity;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetProdutoTipoExtensions
    {
        public static IQueryable<PRODUTOTIPO> Listar(this IDbSet<PRODUTOTIPO> dbSet)
        {
            // Excludes only the type whose CODIGO is 6.
            return dbSet.Where(e => e.CODIGO != 6);
        }

        public static IQueryable<PRODUTOTIPO> ListarTiposComEstoque(this IDbSet<PRODUTOTIPO> dbSet)
        {
            // Keeps only CODIGO 1 and 2.
            return dbSet.Where(e => e.CODIGO == 1 || e.CODIGO == 2);
        }
    }
}
