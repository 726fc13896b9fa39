/*
 * Builds contact queries that skip soft-deleted rows (DATADELETE set). Listar is the base, sorted
 * by NOME, and the other list methods narrow it further. The two lookups return the first live
 * contact of type CF that matches.
 */
using System.Data.Entity;
using System.Linq;

using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetClienteExtensions
    {
        public static IQueryable<CONTATOS> Listar(this IDbSet<CONTATOS> dbSet) =>
            dbSet.Where(e => e.DATADELETE == null).OrderBy(c => c.NOME);

        public static IQueryable<CONTATOS> ListarComGeolocalizacao(this IDbSet<CONTATOS> dbSet) =>
            dbSet.Listar().Where(c => c.LAT != null && c.LON != null);

        /// <summary>
        /// An empty or null tipo or nome skips that filter, so with both empty every live contact
        /// is returned. nome is matched as a substring.
        /// </summary>
        public static IQueryable<CONTATOS> ListarPorTipoAndNome(this IDbSet<CONTATOS> dbSet, string tipo, string nome = null)
        {
            var contatos = dbSet.Listar();

            if (!string.IsNullOrEmpty(tipo))
                contatos = contatos.Where(c => c.TIPO == tipo);

            if (!string.IsNullOrEmpty(nome))
                contatos = contatos.Where(c => c.NOME.Contains(nome));

            return contatos;
        }

        /// <summary>
        /// Returns null when no live CF contact has this email. If several match, no ordering
        /// decides which one comes first.
        /// </summary>
        public static CONTATOS RetornarPrimeiroClientePorEmail(this IDbSet<CONTATOS> dbSet, string email) =>
            dbSet.FirstOrDefault(e => e.DATADELETE == null && e.EMAIL == email && e.TIPO == "CF");

        public static CONTATOS RetornarPrimeiroClientePorTelefone(this IDbSet<CONTATOS> dbSet, string telefone) =>
            dbSet.FirstOrDefault(e => e.DATADELETE == null && e.FONEPRINCIPAL == telefone && e.TIPO == "CF");
    }
}
