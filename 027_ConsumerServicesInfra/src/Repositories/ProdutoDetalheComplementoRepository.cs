/*
 * Gives CRUD access to detail-to-complement pairs over ConsumerContext, with two lookups by the
 * pair's codes. Listar builds its query in steps and adds a Where only for each code that is
 * supplied. Selecionar fetches a single tracked pair.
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
    /// <summary>
    /// Repository for the complements a product detail offers (PRODUTODETALHECOMPLEMENTO): each row
    /// pairs a detail with the detail of one complement.
    /// </summary>
    public class ProdutoDetalheComplementoRepository : EFCrudRepository<PRODUTODETALHECOMPLEMENTO, int, ConsumerContext>, IProdutoDetalheComplementoRepository
    {
        public ProdutoDetalheComplementoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PRODUTODETALHECOMPLEMENTO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The rows of the detail and/or the complement; a null code does not filter.</summary>
        public IEnumerable<PRODUTODETALHECOMPLEMENTO> Listar(int? codProdutoDetalhe, int? codProdutoDetalheComplemento)
        {
            // AsQueryable keeps the query composable, so each filter below is appended and the
            // whole query runs once in ToList. The rows returned are tracked.
            var consulta = Db.PRODUTODETALHECOMPLEMENTO.AsQueryable();
            if (codProdutoDetalhe.HasValue)
            {
                var detalhe = codProdutoDetalhe.Value;
                consulta = consulta.Where(r => r.CODIGOPRODUTODETALHE == detalhe);
            }
            if (codProdutoDetalheComplemento.HasValue)
            {
                var complemento = codProdutoDetalheComplemento.Value;
                consulta = consulta.Where(r => r.CODIGOPRODUTODETALHECOMPLEMENTO == complemento);
            }

            // When both codes are null, every row is returned. For example, (7, null) gives all
            // complements offered by detail 7, ordered by CODIGO.
            return consulta.OrderBy(r => r.CODIGO).ToList();
        }

        public PRODUTODETALHECOMPLEMENTO Selecionar(int codProdutoDetalhe, int codProdutoDetalheComplemento)
        {
            // The query has no ordering, so if a pair was stored twice, which row comes back is
            // not fixed. It returns null when the pair does not exist.
            return Db.PRODUTODETALHECOMPLEMENTO.FirstOrDefault(r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe && r.CODIGOPRODUTODETALHECOMPLEMENTO == codProdutoDetalheComplemento);
        }
    }
}
