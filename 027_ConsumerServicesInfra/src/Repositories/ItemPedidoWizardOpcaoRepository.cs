using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for wizard options chosen for order items (one per item) (ITEMPEDIDOWIZARDOPCAO), keyed by CODIGOITEMPEDIDO.
    /// </summary>
    public class ItemPedidoWizardOpcaoRepository : EFCrudRepository<ITEMPEDIDOWIZARDOPCAO, int, ConsumerContext>, IItemPedidoWizardOpcaoRepository
    {
        public ItemPedidoWizardOpcaoRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<ITEMPEDIDOWIZARDOPCAO, bool>> GetExpression(int id)
        {
            return r => r.CODIGOITEMPEDIDO == id;
        }
    }
}
