/*
 * Manages delivery fee rows (TAXAENTREGA): listing those not discontinued, listing those also
 * outside a temporary pause, soft-deleting one together with its CEP links, and creating or
 * updating one. Excluir and AdicionarOuAtualizar call SaveChanges on the passed ConsumerContext,
 * so other pending changes in that context are saved with them.
 */
using System;
using System.Data.Entity;
using System.Linq;

using CALVONO.Consumer.Data.Entities;
using CALVONO.Common;
using CALVONO.Common.Extensions;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetTaxaEntregaExtensions
    {
        public static IQueryable<TAXAENTREGA> Listar(this IDbSet<TAXAENTREGA> dbSet)
        {
            return dbSet.Where(p => p.DESCONTINUADO != "S")
                        .OrderBy(t => t.DESCRICAO);
        }

        public static IQueryable<TAXAENTREGA> ListarAtivas(this IDbSet<TAXAENTREGA> dbSet)
        {
            // The time is read once, so every row is compared against the same moment.
            var dataAtual = DateTime.Now;

            // A fee counts as paused only when both bounds are set and now lies between them,
            // inclusive. For example, a pause from 10:00 to 12:00 hides the fee at 11:00 and shows
            // it at 12:01.
            return dbSet.Where(p => p.DESCONTINUADO != "S" 
                    && (p.PAUSATEMPORARIAINICIO == null 
                    || p.PAUSATEMPORARIAFIM == null 
                    || dataAtual < p.PAUSATEMPORARIAINICIO
                    || dataAtual > p.PAUSATEMPORARIAFIM))
                .OrderBy(t => t.DESCRICAO);
        }

        public static void Excluir(this IDbSet<TAXAENTREGA> dbSet, int codigo, ConsumerContext db)
        {
            var entity = dbSet.Find(codigo);

            // The fee row is kept and only marked discontinued, while its CEP rows are removed.
            entity.DESCONTINUADO = "S";
            entity.DATADELETE = DateTime.Now;

            if (entity.TAXAENTREGACEP.Count > 0)
                db.TAXAENTREGACEP.RemoveRange(entity.TAXAENTREGACEP);

            db.SaveChanges();
        }

        public static TAXAENTREGA AdicionarOuAtualizar(this IDbSet<TAXAENTREGA> dbSet, int codigo, string descricao, decimal valor, int? tempoEstimado, DateTime? pausaTemporariaInicio, DateTime? pausaTemporariaFim, ConsumerContext db)
        {
            TAXAENTREGA entity = null;

            // A positive codigo updates the existing row. Zero or a negative value inserts a new
            // one.
            if (codigo > 0)
            {
                entity = dbSet.Find(codigo);
                entity.DATAUPDATE = DateTime.Now;
            }
            else
            {
                entity = db.TAXAENTREGA.Create();
                entity.DATAINSERT = DateTime.Now;

                db.TAXAENTREGA.Add(entity);
            }

            entity.DESCRICAO = descricao.Trim();
            entity.VALOR = valor;
            entity.TEMPOESTIMADOMINUTOS = tempoEstimado;
            // Saving always reactivates the fee and clears DATADELETE, even for a deleted row.
            entity.DESCONTINUADO = "N";
            entity.PAUSATEMPORARIAINICIO = pausaTemporariaInicio.ToDateTimeOrNull();
            entity.PAUSATEMPORARIAFIM = pausaTemporariaFim.ToDateTimeOrNull();
            entity.DATADELETE = null;

            db.SaveChanges();

            return entity;
        }
    }
}
