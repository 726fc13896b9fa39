/*
 * Lists suppliers whose DATADELETE is null, treating rows with a delete date as removed, sorted by
 * NOME.
 */
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetFornecedorExtensions
    {
        public static IQueryable<FORNECEDORES> ListarAtivos(this IDbSet<FORNECEDORES> dbSet)
            => dbSet.Where(e => e.DATADELETE == null).OrderBy(c => c.NOME);
    }
}
