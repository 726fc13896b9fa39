/*
 * Fits the generic EF CRUD repository to ENDERECO rows and adds a read of one contact's active
 * addresses, with the principal address first.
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
    /// <summary>Repository for the addresses of contacts (ENDERECO).</summary>
    public class EnderecoRepository : EFCrudRepository<ENDERECO, int, ConsumerContext>, IEnderecoRepository
    {
        public EnderecoRepository(ConsumerContext context) : base(context)
        {
            // NewCondition holds only for addresses whose CODIGO is 0.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<ENDERECO, bool>> GetExpression(int id)
        {
            // Key filter on CODIGO, kept as an expression tree for query translation.
            return r => r.CODIGO == id;
        }

        /// <summary>The contact's active addresses, the principal one first, then by code.</summary>
        public List<ENDERECO> Listar(int codContato)
        {
            // The addresses are read without change tracking, so edits to them are not saved
            // through this context. Deleted addresses are left out. In descending order true sorts
            // before false, and ties fall back to ascending CODIGO: principal 7 with others 9 and
            // 3 comes back as 7, 3, 9.
            return Db.ENDERECO.AsNoTracking()
                .Where(r => r.CODIGOCONTATO == codContato && r.DATADELETE == null)
                .OrderByDescending(r => r.PRINCIPAL).ThenBy(r => r.CODIGO)
                .ToList();
        }
    }
}
