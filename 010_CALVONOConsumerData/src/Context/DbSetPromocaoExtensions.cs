/*
 * Query and soft-delete helpers for promotions, where a deleted row is one with DATADELETE set.
 */
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;
using System.Data.Entity;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetPromocaoExtensions
    {
        public static IQueryable<PROMOCAO> ListarTodas(this IDbSet<PROMOCAO> dbSet)
        {
            // Sorted by STATUS text, then newest DATAINSERT first within each status.
            return dbSet.Where(e => e.DATADELETE == null).OrderBy(c => c.STATUS)
                .ThenByDescending(c => c.DATAINSERT);
        }

        public static IQueryable<PROMOCAO> ListarAtivas(this IDbSet<PROMOCAO> dbSet)
        {
            return dbSet.Where(e => e.DATADELETE == null && e.STATUS == "Ativa").OrderBy(c => c.NOME);
        }

        public static void Excluir(this PROMOCAO promo)
        {
            promo.DATADELETE = DateTime.Now;
            // Each schedule and product-detail link gets its own DateTime.Now, so its stamp can
            // differ slightly from the promotion's. Nothing is saved until the caller's
            // SaveChanges.
            foreach (var agenda in promo.PROMOCAOAGENDA)
            {
                agenda.DATADELETE = DateTime.Now;
            }
            foreach (var produtoDetalhe in promo.PROMOCAOPRODUTODETALHE)
            {
                produtoDetalhe.DATADELETE = DateTime.Now;
            }
        }
    }
}
