/*
 * Queries PRODUTOTAMANHO size rows and always ignores soft-deleted ones. It lists all sizes or
 * those of one custom product, sorted by DESCRICAO, and finds a name or abbreviation clash within
 * one custom product.
 */
using System;
using System.Data.Entity;
using System.Linq;

using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetProdutoTamanhoExtensions
    {
        public static IQueryable<PRODUTOTAMANHO> ListarPorProdutoPersonalizado(this IDbSet<PRODUTOTAMANHO> dbSet, int codigoProdutoPersonalizado)
        {
            if (dbSet == null)
                throw new ArgumentNullException("set");

            return dbSet.Where(p => p.CODIGOPRODUTOPERSONALIZADO == codigoProdutoPersonalizado &&
                                    p.DATADELETE == null).OrderBy(p => p.DESCRICAO);
        }

        public static IQueryable<PRODUTOTAMANHO> ListarTodosProdutoTamanho(this IDbSet<PRODUTOTAMANHO> dbSet)
        {
            if (dbSet == null)
                throw new ArgumentNullException("set");

            return dbSet.Where(p => p.DATADELETE == null).OrderBy(p => p.DESCRICAO);
        }

        public static PRODUTOTAMANHO RetornaProdutoTamanhoNomeOuSiglaDuplicado(this IDbSet<PRODUTOTAMANHO> dbSet, string nome, string sigla, int codigoProdutoPersonalizado, int? codigoTamanho = null)
        {
            if (dbSet == null)
                throw new ArgumentNullException("set");

            // When editing, codigoTamanho leaves the size itself out, so renaming size 5 to its
            // own current name is not a duplicate. When it is null, every size is checked.
            return (!codigoTamanho.HasValue ? dbSet : dbSet.Where(p => p.CODIGO != codigoTamanho))
                .Where(p => p.DATADELETE == null &&
                            p.CODIGOPRODUTOPERSONALIZADO == codigoProdutoPersonalizado &&
                            (p.DESCRICAO.ToLower() == nome.ToLower() || p.SIGLA.ToLower() == sigla.ToLower()))
                .FirstOrDefault();
        }
    }
}
