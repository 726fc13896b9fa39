/*
 * Lists the PRODUTOFICHA rows of one product detail, sorted by the name of the product that each
 * row's item points to. Throws ArgumentNullException when the set is null.
 */
using System;
using System.Data.Entity;
using System.Linq;

using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetProdutoFichaExtensions
    {
        public static IQueryable<PRODUTOFICHA> ListarPorProdutoDelhe(this IDbSet<PRODUTOFICHA> dbSet, int codigoProdutoDetalhe)
        {
            if (dbSet == null) throw new ArgumentNullException("set");

            return dbSet.Where(p => p.CODIGOPRODUTODETALHE == codigoProdutoDetalhe)
                .OrderBy(p => p.PRODUTODETALHEITEM.PRODUTOS.NOME);
        }
    }
}
