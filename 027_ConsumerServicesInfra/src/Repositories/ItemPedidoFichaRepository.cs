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
    /// Repository for the stock control of order items (ITEMPEDIDOFICHA): which product details an
    /// item drew from. An entry is active while DATADELETE is null.
    /// </summary>
    public class ItemPedidoFichaRepository : EFCrudRepository<ITEMPEDIDOFICHA, int, ConsumerContext>, IItemPedidoFichaRepository
    {
        public ItemPedidoFichaRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<ITEMPEDIDOFICHA, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The active entry of the item for the product detail, tracked; null when there is none.</summary>
        public ITEMPEDIDOFICHA SelecionarItemProduto(int codItemPedido, int codProdutoDetalhe)
        {
            return Db.ITEMPEDIDOFICHA.FirstOrDefault(r => r.CODIGOITEMPEDIDO == codItemPedido && r.CODIGOPRODUTODETALHE == codProdutoDetalhe && r.DATADELETE == null);
        }

        public IEnumerable<ITEMPEDIDOFICHA> ListarItem(int codItemPedido)
        {
            return Db.ITEMPEDIDOFICHA
                .Where(r => r.CODIGOITEMPEDIDO == codItemPedido && r.DATADELETE == null)
                .OrderBy(r => r.CODIGO)
                .ToList();
        }
    }
}
