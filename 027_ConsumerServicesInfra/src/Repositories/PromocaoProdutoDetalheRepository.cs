/*
 * Gives CRUD access to promotion-to-detail rows over ConsumerContext. It checks, in a single
 * database query, whether a promotion shares an active product detail with any of a set of other
 * promotions.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>Repository for the product details a promotion covers (PROMOCAOPRODUTODETALHE).</summary>
    public class PromocaoProdutoDetalheRepository : EFCrudRepository<PROMOCAOPRODUTODETALHE, int, ConsumerContext>, IPromocaoProdutoDetalheRepository
    {
        public PromocaoProdutoDetalheRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PROMOCAOPRODUTODETALHE, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>
        /// True when an active product detail of the promotion is also an active detail of one of
        /// the other promotions given.
        /// </summary>
        public bool VerificarConflitos(int codPromocao, IEnumerable<int> outrasPromocoes)
        {
            // Null input becomes an empty list, the promotion itself is dropped so it cannot
            // conflict with itself, and duplicates are removed. For example, [3, 5, 5] for
            // promotion 3 leaves [5].
            var outras = outrasPromocoes?.Where(r => r != codPromocao).Distinct().ToList() ?? new List<int>();
            if (!outras.Any())
                return false;

            // This query is not run here. It stays an IQueryable and is nested as a subquery
            // inside the Any below, so the check takes one round trip.
            var detalhes = Db.PROMOCAOPRODUTODETALHE
                .Where(r => r.CODIGOPROMOCAO == codPromocao && r.DATADELETE == null)
                .Select(r => r.CODIGOPRODUTODETALHE);

            return Db.PROMOCAOPRODUTODETALHE.Any(r => outras.Contains(r.CODIGOPROMOCAO) && r.DATADELETE == null
                && detalhes.Contains(r.CODIGOPRODUTODETALHE));
        }
    }
}
