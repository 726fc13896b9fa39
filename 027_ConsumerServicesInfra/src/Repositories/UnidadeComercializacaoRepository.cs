/*
 * Gives CRUD access to commercial-unit rows over ConsumerContext, keyed by a short CODIGO. It adds
 * a lookup of a unit by its SIGLA.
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
    /// <summary>Repository for the commercial units (UNIDADECOMERCIALIZACAO: UN, KG…).</summary>
    public class UnidadeComercializacaoRepository : EFCrudRepository<UNIDADECOMERCIALIZACAO, short, ConsumerContext>, IUnidadeComercializacaoRepository
    {
        public UnidadeComercializacaoRepository(ConsumerContext context) : base(context)
        {
        }

        /// <summary>
        /// The key type is short, so ids passed to the base class's key-based methods are shorts,
        /// not ints.
        /// </summary>
        protected override Expression<Func<UNIDADECOMERCIALIZACAO, bool>> GetExpression(short id)
        {
            return r => r.CODIGO == id;
        }

        public UNIDADECOMERCIALIZACAO SelecionarSigla(string sigla)
        {
            // This is a detached read, and case sensitivity follows the database collation. It
            // returns null when nothing matches; with duplicate SIGLA values, which row comes back
            // is not fixed because the query has no ordering.
            return Db.UNIDADECOMERCIALIZACAO.AsNoTracking().FirstOrDefault(r => r.SIGLA == sigla);
        }
    }
}
