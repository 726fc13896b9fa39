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
    /// <summary>Repository for products (PRODUTOS).</summary>
    public class ProdutoRepository : EFCrudRepository<PRODUTOS, int, ConsumerContext>, IProdutoRepository
    {
        public ProdutoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PRODUTOS, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The product of the detail, tracked; null when the detail does not exist.</summary>
        public PRODUTOS SelecionarPorDetalhe(int codProdutoDetalhe)
        {
            var codProduto = Db.PRODUTODETALHE.Where(r => r.CODIGO == codProdutoDetalhe).Select(r => (int?)r.CODIGOPRODUTO).FirstOrDefault();
            return codProduto == null ? null : Db.PRODUTOS.FirstOrDefault(r => r.CODIGO == codProduto.Value);
        }

        /// <summary>
        /// Clears the ICMS setting of the products that point at it without using it
        /// (USACONFIGICMS = 0); returns how many were unlinked. Runs in the unit of work's
        /// transaction when one is open.
        /// </summary>
        public int DesvincularConfigIcmsSemUso(short codigoConfigIcms)
        {
            return Db.Database.ExecuteSqlCommand(
                "UPDATE PRODUTOS SET CONFIGICMS = NULL WHERE CONFIGICMS = @p0 AND USACONFIGICMS = 0", codigoConfigIcms);
        }
    }
}
