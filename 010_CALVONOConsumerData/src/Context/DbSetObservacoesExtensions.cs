/*
 * Builds deferred, DESCRICAO-ordered queries over OBSERVACOES, either unfiltered or limited to
 * observations linked through ETIQUETAS to one or several label codes.
 */
using CALVONO.Consumer.Data.Entities;
using System.Data.Entity;
using System.Linq;
namespace CALVONO.Consumer.Data.Context
{
    // Métodos de extensão do tipo DbSet<OBSERVACOES> para consultas de entidades OBSERVACOES
    public static class DbSetObservacoesExtensions
    {
        public static IQueryable<OBSERVACOES> Listar(this IDbSet<OBSERVACOES> dbSet)
            => dbSet.OrderBy(e => e.DESCRICAO);

        public static IQueryable<OBSERVACOES> ListarPorEtiqueta(this IDbSet<OBSERVACOES> dbSet, int codigoEtiqueta, ConsumerContext db)
            => db.OBSERVACOES.Where(o => o.ETIQUETAS.Any(e => e.CODIGO == codigoEtiqueta)).OrderBy(o => o.DESCRICAO).AsQueryable();

        /// <summary>
        /// An observation matches when any of its labels has one of the given codes, so codes 3 and
        /// 7 return those tagged 3, 7 or both, each once; an empty array matches nothing.
        /// </summary>
        public static IQueryable<OBSERVACOES> ListarPorEtiquetas(this IDbSet<OBSERVACOES> dbSet, params int[] codigoEtiqueta)
            => dbSet.Where(o => o.ETIQUETAS.Any(e => codigoEtiqueta.Contains(e.CODIGO))).OrderBy(o => o.DESCRICAO).AsQueryable();
    }
}
