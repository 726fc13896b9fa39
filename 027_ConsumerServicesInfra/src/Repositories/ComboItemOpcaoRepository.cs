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
    /// Repository for the options of the combo items (COMBOITEMOPCAO). An option counts while it,
    /// its combo item and its product detail are not deleted.
    /// </summary>
    public class ComboItemOpcaoRepository : EFCrudRepository<COMBOITEMOPCAO, int, ConsumerContext>, IComboItemOpcaoRepository
    {
        public ComboItemOpcaoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<COMBOITEMOPCAO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        private IQueryable<COMBOITEMOPCAO> Vivas()
        {
            return Db.COMBOITEMOPCAO.AsNoTracking()
                .Include(r => r.COMBOITEM)
                .Where(r => r.DATADELETE == null && r.COMBOITEM.DATADELETE == null && r.PRODUTODETALHE.DATADELETE == null);
        }

        /// <summary>Every option of every item of the combo, grouped by item (item code, then option code).</summary>
        public IEnumerable<COMBOITEMOPCAO> ListarOpcoesCombo(int codProdutoDetalhe)
        {
            return Vivas()
                .Where(r => r.COMBOITEM.CODIGOPRODUTODETALHE == codProdutoDetalhe)
                .OrderBy(r => r.CODIGOCOMBOITEM).ThenBy(r => r.CODIGO)
                .ToList();
        }

        public IEnumerable<COMBOITEMOPCAO> ListarOpcoesItem(int codComboItem)
        {
            return Vivas().Where(r => r.CODIGOCOMBOITEM == codComboItem).OrderBy(r => r.CODIGO).ToList();
        }

        /// <summary>The option for the product detail within the combo; null when it is no option of it.</summary>
        public COMBOITEMOPCAO SelecionarOpcaoCombo(int codProdutoDetalheCombo, int codProdutoDetalhe)
        {
            return Vivas()
                .Where(r => r.COMBOITEM.CODIGOPRODUTODETALHE == codProdutoDetalheCombo && r.CODIGOPRODUTODETALHE == codProdutoDetalhe)
                .OrderBy(r => r.CODIGO)
                .FirstOrDefault();
        }

        public COMBOITEMOPCAO SelecionarOpcaoComboPorItem(int codComboItem, int codProdutoDetalhe)
        {
            return Vivas()
                .Where(r => r.CODIGOCOMBOITEM == codComboItem && r.CODIGOPRODUTODETALHE == codProdutoDetalhe)
                .OrderBy(r => r.CODIGO)
                .FirstOrDefault();
        }

        /// <summary>
        /// Of the given codes, the live options never sent to the online catalogue whose combo item
        /// was already sent, ascending.
        /// </summary>
        public IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos)
        {
            var lista = codigos?.ToList() ?? new List<int>();
            if (!lista.Any())
                return new List<int>();

            return Db.COMBOITEMOPCAO
                .Where(r => lista.Contains(r.CODIGO) && r.ULTIMOENVIOEM == null && r.DATADELETE == null
                    && r.COMBOITEM.ULTIMOENVIOEM != null && r.COMBOITEM.DATADELETE == null)
                .OrderBy(r => r.CODIGO)
                .Select(r => r.CODIGO)
                .ToList();
        }
    }
}
