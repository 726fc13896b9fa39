/*
 * Reads CAMPANHAEXTRATO rows for the repository interface it implements, on top of the generic EF
 * CRUD base keyed by int. Every query filters on one key column plus DATADELETE being null, so
 * rows with DATADELETE set are never returned. Selecionar and ListarPedido return entities the
 * context tracks. SelecionarUltimoExtrato and ListarCodigoPorItemPedido use AsNoTracking, so their
 * results are not attached to the context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Consumer.Utils.Extensions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.Services.Promocoes;

namespace Consumer.Services.Infra.Repositories
{
    public class CampanhaExtratoRepository : EFCrudRepository<CAMPANHAEXTRATO, int, ConsumerContext>,
        ICampanhaExtratoRepository
    {
        public CampanhaExtratoRepository(ConsumerContext context)
            : base(context)
        {
            // A record whose CODIGO is still the int default 0 satisfies this predicate.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<CAMPANHAEXTRATO, bool>> GetExpression(int id)
        {
            // Plain key match on CODIGO; unlike Selecionar, it does not check DATADELETE.
            return r => r.CODIGO == id;
        }

        public CAMPANHAEXTRATO Selecionar(int codigo)
        {
            // The result is tracked, so changes to it can be saved through the same context; null
            // comes back when no row with null DATADELETE has this code.
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.CAMPANHAEXTRATO, bool>> expressao = r => r.CODIGO == codigo && r.DATADELETE == null;
            return dbSet.Where(expressao).FirstOrDefault<CALVONO.Consumer.Data.Entities.CAMPANHAEXTRATO>();
        }

        public CAMPANHAEXTRATO SelecionarUltimoExtrato(int codCampanhaContato)
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.CAMPANHAEXTRATO, bool>> expressao = r => r.CODIGOCAMPANHACONTATO == codCampanhaContato && r.DATADELETE == null;
            // Descending order by CODIGO followed by FirstOrDefault picks the highest code: with
            // codes 4, 9 and 7 for the contact, the row with 9 comes back. Null comes back when
            // there is none.
            return dbSet.AsNoTracking<CALVONO.Consumer.Data.Entities.CAMPANHAEXTRATO>().Where(expressao).OrderByDescending(r => r.CODIGO).FirstOrDefault<CALVONO.Consumer.Data.Entities.CAMPANHAEXTRATO>();
        }

        public IEnumerable<CAMPANHAEXTRATO> ListarPedido(int codPedido)
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.CAMPANHAEXTRATO, bool>> expressao = r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null;
            // ToList runs the query at once and gives an empty list, not null, when the order has
            // no matching rows.
            return dbSet.Where(expressao).OrderBy(r => r.CODIGO).ToList<CALVONO.Consumer.Data.Entities.CAMPANHAEXTRATO>();
        }

        public IEnumerable<int> ListarCodigoPorItemPedido(int codPedidoItem)
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.CAMPANHAEXTRATO, bool>> expressao = r => r.CODIGOITEMPEDIDO == codPedidoItem && r.DATADELETE == null;
            // Only the CODIGO column is selected, in ascending order, so no entities are built.
            return dbSet.AsNoTracking<CALVONO.Consumer.Data.Entities.CAMPANHAEXTRATO>().Where(expressao).OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList<int>();
        }
    }
}
