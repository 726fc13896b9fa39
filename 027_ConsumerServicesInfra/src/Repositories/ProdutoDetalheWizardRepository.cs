/*
 * Answers whether a variant or product has active question steps and which questions they are, by
 * querying WIZARD rows linked to a PRODUTODETALHEWIZARD configuration. CriarFiltroBase builds the
 * shared predicate for the two variant-level queries, and VerificarPerguntasAtivasProduto repeats
 * the same checks through the variant's product. The CRUD identity is the variant code, not a
 * separate key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Infra.Repositories
{
    public class ProdutoDetalheWizardRepository : EFCrudRepository<PRODUTODETALHEWIZARD, int, ConsumerContext>, IProdutoDetalheWizardRepository
    {
        public ProdutoDetalheWizardRepository(ConsumerContext context) : base(context)
        {
            // A configuration whose variant code is 0 is treated as new by the base repository.
            NewCondition = r => r.CODIGOPRODUTODETALHE == 0;
        }

        protected override Expression<Func<PRODUTODETALHEWIZARD, bool>> GetExpression(int id) => r => r.CODIGOPRODUTODETALHE == id;

        /// <summary>
        /// A step counts only if it, its configuration (STATUS 1) and its question are all
        /// undeleted, and the question still has a live option that either points to no variant or
        /// to one that is not paused. Returning an Expression lets each caller have EF translate it
        /// to SQL.
        /// </summary>
        private Expression<Func<WIZARD, bool>> CriarFiltroBase(int codProdutoDetalhe)
        {
            return r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe && r.DATADELETE == null &&
                        r.PRODUTODETALHEWIZARD.STATUS == 1 &&
                        r.PRODUTODETALHEWIZARD.DATADELETE == null && r.WIZARDPERGUNTAS.DATADELETE == null &&
                        r.WIZARDPERGUNTAS.WIZARDOPCOES.Any(s =>
                            s.DATADELETE == null && (s.CODIGOPRODUTODETALHE == null || s.PRODUTODETALHE.DATAPAUSADO == null));
        }

        public bool VerificarPerguntasAtivas(int codProdutoDetalhe)
        {
            var expression = CriarFiltroBase(codProdutoDetalhe);
            return Db.WIZARD.Any(expression);
        }

        public IEnumerable<int> ListarCodigoPerguntasAtivas(int codProdutoDetalhe)
        {
            var expression = CriarFiltroBase(codProdutoDetalhe);

            // Codes come back in ORDEM sequence and are materialized, so the caller gets a fixed
            // list; an empty list means no active steps.
            return Db.WIZARD.AsNoTracking()
                .Where(expression)
                .OrderBy(r => r.ORDEM)
                .Select(r => r.CODIGOWIZARDPERGUNTA)
                .ToList();
        }

        public HashSet<int> ObterCodigosComWizardAtivo()
        {
            // The work is delegated to ConsumerContextWizardQueries with this repository's
            // context.
            return ConsumerContextWizardQueries.ObterCodigosComWizardAtivo(Db);
        }

        public bool VerificarPerguntasAtivasProduto(int codProduto)
        {
            // Same checks as CriarFiltroBase, but matched on any undeleted variant of the product
            // rather than on a single variant code.
            Expression<Func<WIZARD, bool>> expression = r => r.PRODUTODETALHEWIZARD.PRODUTODETALHE.CODIGOPRODUTO == codProduto
                        && r.PRODUTODETALHEWIZARD.PRODUTODETALHE.DATADELETE == null && r.DATADELETE == null &&
                        r.PRODUTODETALHEWIZARD.STATUS == 1 &&
                        r.PRODUTODETALHEWIZARD.DATADELETE == null && r.WIZARDPERGUNTAS.DATADELETE == null &&
                        r.WIZARDPERGUNTAS.WIZARDOPCOES.Any(s =>
                            s.DATADELETE == null && (s.CODIGOPRODUTODETALHE == null || s.PRODUTODETALHE.DATAPAUSADO == null));
            return Db.WIZARD.Any(expression);
        }
    }
}
