/*
 * Reads and replaces ATUALIZACAO rows by origin: Listar filters them, and UpdateToken swaps the
 * first row for that origin for a new one with a fresh TOKEN.
 */
using System;
using System.Data.Entity;
using System.Linq;

using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetAtualizacaoExtensions
    {
        public static IQueryable<ATUALIZACAO> Listar(this IDbSet<ATUALIZACAO> dbSset, string origem) =>
            dbSset.Where(p => p.ORIGEM == origem);

        public static void UpdateToken(this IDbSet<ATUALIZACAO> dbSet, string Origem)
        {
            var registro = dbSet.FirstOrDefault(a => a.ORIGEM == Origem);

            if (registro != null)
                dbSet.Remove(registro);

            var novo = dbSet.Create();
            novo.ORIGEM = Origem;
            // The token is month-day-hour-minute-second, then milliseconds, then a random number
            // from 100 to 998. Nothing is saved here, so the caller must call SaveChanges.
            novo.TOKEN = DateTime.Now.ToString("MM-dd-HH-mm-ss") + DateTime.Now.Millisecond.ToString() + new Random().Next(100, 999).ToString();

            dbSet.Add(novo);
        }
    }
}
