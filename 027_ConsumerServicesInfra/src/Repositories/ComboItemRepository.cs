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
    /// Repository for the items of a combo (COMBOITEM): each belongs to the combo's product detail.
    /// </summary>
    public class ComboItemRepository : EFCrudRepository<COMBOITEM, int, ConsumerContext>, IComboItemRepository
    {
        public ComboItemRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<COMBOITEM, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The live items of the combo, in code order.</summary>
        public IEnumerable<COMBOITEM> ListarItensCombo(int codProdutoDetalhe)
        {
            return Db.COMBOITEM.AsNoTracking()
                .Where(r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe && r.DATADELETE == null)
                .OrderBy(r => r.CODIGO)
                .ToList();
        }

        /// <summary>
        /// Of the given codes, the live items never sent to the online catalogue whose combo
        /// (product detail) was already sent, ascending.
        /// </summary>
        public IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos)
        {
            var lista = codigos?.ToList() ?? new List<int>();
            if (!lista.Any())
                return new List<int>();

            return Db.COMBOITEM
                .Where(r => lista.Contains(r.CODIGO) && r.ULTIMOENVIOEM == null && r.DATADELETE == null
                    && r.PRODUTODETALHE.ULTIMOENVIOEM != null && r.PRODUTODETALHE.DATADELETE == null)
                .OrderBy(r => r.CODIGO)
                .Select(r => r.CODIGO)
                .ToList();
        }
    }
}
