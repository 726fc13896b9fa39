using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for the technical sheets (PRODUTOFICHA): the inputs (PRODUTODETALHEITEM) a
    /// product detail is made of, with their quantities.
    /// </summary>
    public class ProdutoFichaRepository : EFCrudRepository<PRODUTOFICHA, int, ConsumerContext>, IProdutoFichaRepository
    {
        public ProdutoFichaRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PRODUTOFICHA, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>
        /// The sheet rows of the detail. ProdutoTipos has no TipoDetalhePai, the only value that
        /// would narrow the list, so every row of the detail is returned whatever tipo is.
        /// </summary>
        private IQueryable<PRODUTOFICHA> Ficha(int codProdutoDetalhe, ProdutoTipos? tipo)
        {
            return Db.PRODUTOFICHA.Where(r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe).OrderBy(r => r.CODIGO);
        }

        public IEnumerable<int> ListarCodigoProdutoFicha(int codProdutoDetalhe, ProdutoTipos? tipo)
        {
            return Ficha(codProdutoDetalhe, tipo).Select(r => r.CODIGO).ToList();
        }

        public IEnumerable<PRODUTOFICHA> ListarProdutoFicha(int codProdutoDetalhe, ProdutoTipos? tipo)
        {
            return Ficha(codProdutoDetalhe, tipo).ToList();
        }

        /// <summary>The active input details of the detail's sheet.</summary>
        public IEnumerable<PRODUTODETALHE> ListarProdutoDetalhe(int codProdutoDetalhe)
        {
            return Db.PRODUTOFICHA.AsNoTracking()
                .Where(r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe && r.PRODUTODETALHEITEM.DATADELETE == null)
                .OrderBy(r => r.CODIGO)
                .Select(r => r.PRODUTODETALHEITEM)
                .ToList();
        }
    }
}
