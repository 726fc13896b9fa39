/*
 * Entity Framework repository for WIZARD rows, giving the generic CRUD base a new-row test and a
 * lookup by CODIGO. It also rewrites wizard ordering in one save, finds the highest order for a
 * product detail, and filters codes down to wizards still awaiting synchronization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.Repositories.WizardModels;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Infra.Repositories
{
    public class WizardRepository : EFCrudRepository<WIZARD, int, ConsumerContext>
       , IWizardRepository
    {
        public WizardRepository(ConsumerContext context)
            : base(context)
        {
            // Marks rows whose CODIGO is still 0 as new.
            this.NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<WIZARD, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public bool AlterarOrdem(IEnumerable<AjusteOrdem> ajustes)
        {
            var itens = ajustes.ToList();
            var codigos = itens.Select(a => a.Codigo).ToList();
            var entidades = Db.WIZARD.Where(r => codigos.Contains(r.CODIGO)).ToList();
            // If any code has no row, or a code repeats in the input, nothing is changed and false
            // is returned.
            if (entidades.Count != itens.Count)
            {
                return false;
            }
            foreach (var ajuste in itens)
            {
                var entidade = entidades.First(i => i.CODIGO == ajuste.Codigo);
                entidade.ORDEM = ajuste.Ordem;
            }
            // All order changes are saved together in a single SaveChanges call.
            Db.SaveChanges();
            return true;
        }

        public short SelecionarUltimaOrdem(int codProdutoDetalhe)
        {
            // Casting to short? makes Max return null when no rows match, so a product detail
            // without wizards yields 0 instead of throwing.
            return Db.WIZARD
                .Where(r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe
                    && r.DATADELETE == null
                    && r.WIZARDPERGUNTAS.DATADELETE == null)
                .Select(r => (short?)r.ORDEM)
                .Max() ?? 0;
        }

        public IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos)
        {
            var lista = codigos.ToList();
            // An empty code list returns an empty result without querying.
            if (!lista.Any())
            {
                return new List<int>();
            }
            // Keeps live, never-sent wizards whose product detail has already been sent and is not
            // deleted; results are sorted by code.
            Expression<Func<WIZARD, bool>> where = r => lista.Contains(r.CODIGO) && r.ULTIMOENVIOEM == null
                && r.DATADELETE == null && r.PRODUTODETALHEWIZARD.PRODUTODETALHE.ULTIMOENVIOEM != null
                && r.PRODUTODETALHEWIZARD.PRODUTODETALHE.DATADELETE == null;
            return Db.WIZARD.Where(where).OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }
    }
}
