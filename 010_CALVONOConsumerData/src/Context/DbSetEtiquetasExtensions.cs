/*
 * Queries label rows (ETIQUETAS) of a given TIPO, dropping soft-deleted ones. They are sorted
 * alphabetically or by ORDEM, depending on the static DbSetProdutoExtensions.OrdenacaoCategorias
 * setting. Listar is the base for the two menu variants, which keep only labels with at least one
 * live, unpaused product detail flagged CARDAPIODIGITAL or MELDANIA. ListarComProdutos filters on
 * non-discontinued products instead and applies its own ordering.
 */
using System.Data.Entity;
using System.Linq;

using CALVONO.Consumer.Data.Entities;
using CALVONO.Common;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetEtiquetasExtensions
    {
        public static IQueryable<ETIQUETAS> Listar(this IDbSet<ETIQUETAS> dbSet, string tipo = "P")
        {
            var etiquetas = dbSet.Where(e => e.DATADELETE == null && e.TIPO == tipo);

            // Alphabetic order is chosen when the setting equals the description of
            // OpcoesOrdenacaoProduto.Alfabetica. Any other value sorts by ORDEM, with DESCRICAO
            // breaking ties.
            if (DbSetProdutoExtensions.OrdenacaoCategorias == OpcoesOrdenacaoProduto.Alfabetica.GetDescription<OpcoesOrdenacaoProduto>())
                etiquetas = etiquetas.OrderBy(r => r.DESCRICAO);
            else
                etiquetas = etiquetas.OrderBy(r => r.ORDEM).ThenBy(r => r.DESCRICAO);

            return etiquetas;
        }

        public static IQueryable<ETIQUETAS> ListarComProdutos(this IDbSet<ETIQUETAS> dbSet, string tipo = null)
        {
            var etiquetas = dbSet.Where(e => e.DATADELETE == null && e.PRODUTOS.Where(p => p.DESCONTINUADO == "N").Count() > 0);

            // With no tipo, every type except S is kept. Otherwise only the exact type is kept.
            if (tipo == null)
                etiquetas = etiquetas.Where(e => e.TIPO != "S");
            else
                etiquetas = etiquetas.Where(e => e.TIPO == tipo);

            // Any setting other than "A" sorts by ORDEM alone, with no tie-break.
            return DbSetProdutoExtensions.OrdenacaoCategorias != "A" ? etiquetas.OrderBy(e => e.ORDEM) : etiquetas.OrderBy(e => e.DESCRICAO);
        }

        public static IQueryable<ETIQUETAS> ListarCardapioComProdutos(this IDbSet<ETIQUETAS> dbSet, string tipoCategoria = "P")
        {
            return dbSet.Listar(tipoCategoria)
                    .Where(e => e.PRODUTOS
                        .Where(p => p.ETIQUETAS.TIPO == tipoCategoria && p.PRODUTODETALHE.Any(d => d.DATADELETE == null && d.DATAPAUSADO == null && d.CARDAPIODIGITAL == true))
                        .Count() > 0);
        }

        public static IQueryable<ETIQUETAS> ListarMeldaniaComProdutos(this IDbSet<ETIQUETAS> dbSet, string tipoCategoria = "P")
        {
            // Same filter as ListarCardapioComProdutos, but with the MELDANIA flag instead of
            // CARDAPIODIGITAL.
            return dbSet.Listar(tipoCategoria)
                    .Where(e => e.PRODUTOS
                        .Where(p => p.ETIQUETAS.TIPO == tipoCategoria && p.PRODUTODETALHE.Any(d => d.DATADELETE == null && d.DATAPAUSADO == null && d.MELDANIA == true))
                        .Count() > 0);
        }
    }
}
