/*
 * Reads PRODUTODETALHE variant rows through Entity Framework, keyed on CODIGO, by code or by
 * owning product, with prices, stock and category taken from them. The constructor and
 * GetExpression give the base CRUD repository its rules for spotting a new row and finding one by
 * id. Most lookups skip rows with DATADELETE set and use AsNoTracking, so the entities they return
 * are detached from the context. The exceptions are RetornarSaldo, SelecionarCategoria and
 * SelecionarMaiorPrecoVenda, which ignore DATADELETE. ListarComplementos differs again: it returns
 * an unexecuted, tracked query.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Infra.Repositories
{
    public class ProdutoDetalheRepository : EFCrudRepository<PRODUTODETALHE, int, ConsumerContext>, IProdutoDetalheRepository
    {
        public ProdutoDetalheRepository(ConsumerContext context) : base(context)
        {
            // A CODIGO of 0 marks an entity not yet saved, which the base class uses to tell
            // inserts from updates.
            this.NewCondition = r => r.CODIGO == 0;
        }

        protected override System.Linq.Expressions.Expression<System.Func<PRODUTODETALHE, bool>> GetExpression(int id) => r => r.CODIGO == id;

        /// <summary>
        /// Returns 0 both when no row has this code and when ESTOQUEATUAL is null, so callers
        /// cannot tell those apart from a real zero stock; soft-deleted rows still report their
        /// stock.
        /// </summary>
        public decimal RetornarSaldo(int codigo)
        {
            var saldo = default(decimal);
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.PRODUTODETALHE, bool>> expression = (r => r.CODIGO == codigo);
            var detalhe = this.Db.PRODUTODETALHE.AsNoTracking().Where(expression).FirstOrDefault();
            if (detalhe != null)
                if (detalhe.ESTOQUEATUAL.HasValue)
                    saldo = detalhe.ESTOQUEATUAL.Value;
            return saldo;
        }

        public PRODUTODETALHE Selecionar(int codigo)
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.PRODUTODETALHE, bool>> expression = (r => r.CODIGO == codigo && r.DATADELETE == null);
            var detalhe = this.Db.PRODUTODETALHE.AsNoTracking().Where(expression).FirstOrDefault();
            return detalhe;
        }

        public PRODUTODETALHE SelecionarPorProduto(int codProduto)
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.PRODUTODETALHE, bool>> expression = (r => r.CODIGOPRODUTO == codProduto && r.DATADELETE == null);
            // Ordering by CODIGO makes the pick stable: with variants 12 and 7 live, variant 7 is
            // returned.
            var detalhe = this.Db.PRODUTODETALHE.AsNoTracking().Where(expression).OrderBy(r => r.CODIGO).FirstOrDefault();
            return detalhe;
        }

        public IEnumerable<PRODUTODETALHE> ListarPorProduto(int codProduto)
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.PRODUTODETALHE, bool>> expression = (r => r.CODIGOPRODUTO == codProduto && r.DATADELETE == null);
            // PRODUTOTAMANHO is loaded eagerly because the entities are detached and lazy loading
            // would not work after return.
            var detalhes = this.Db.PRODUTODETALHE.AsNoTracking().Where(expression).OrderBy(r => r.CODIGO).Include(r => r.PRODUTOTAMANHO).ToList();
            return detalhes;
        }

        public PRODUTODETALHE SelecionarPorProdutoVenda(int codProduto)
        {
            // Only the lowest-coded live variant with no size and whose product is not
            // PERSONALIZAVEL qualifies; null is returned otherwise.
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.PRODUTODETALHE, bool>> expression = (r => r.CODIGOPRODUTO == codProduto && r.DATADELETE == null && r.CODIGOPRODUTOTAMANHO == null && r.PRODUTOS.PERSONALIZAVEL == false);
            var detalhe = this.Db.PRODUTODETALHE.AsNoTracking().Where(expression).OrderBy(r => r.CODIGO).FirstOrDefault();
            return detalhe;
        }

        /// <summary>
        /// Walks the link table from this variant to its complement variants, dropping deleted or
        /// paused complements and sorting by the complement product's name.
        /// </summary>
        public IEnumerable<PRODUTODETALHE> ListarComplementos(int codProdutoDetalhe)
        {
            System.Linq.Expressions.Expression<System.Func<PRODUTODETALHECOMPLEMENTO, bool>> expression = (r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe && r.PRODUTODETALHE_COMPLEMENTO.DATADELETE == null && r.PRODUTODETALHE_COMPLEMENTO.DATAPAUSADO == null);
            // No ToList and no AsNoTracking: the query runs when enumerated, so the context must
            // still be alive then, and the results are tracked.
            return this.Db.PRODUTODETALHECOMPLEMENTO.Where(expression).OrderBy(r => r.PRODUTODETALHE_COMPLEMENTO.PRODUTOS.NOME).Select(r => r.PRODUTODETALHE_COMPLEMENTO);
        }

        public decimal SelecionarMaiorPrecoVenda(int[] produtos)
        {
            // The prices are pulled into memory before Max, so an empty array or codes matching no
            // row make Max throw InvalidOperationException instead of returning 0.
            return this.Db.PRODUTODETALHE.Where(r => produtos.Contains(r.CODIGO)).Select(r => r.PRECOVENDA).ToList().Max();
        }

        public int SelecionarCategoria(int codProdutoDetalhe)
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.PRODUTODETALHE, bool>> expression = (r => r.CODIGO == codProdutoDetalhe);
            // FirstOrDefault on an int projection yields 0 when the code is missing, and deleted
            // variants are not excluded.
            return this.Db.PRODUTODETALHE.AsNoTracking().Where(expression).Select(r => r.PRODUTOS.CODIGOETIQUETA).FirstOrDefault();
        }

        public IEnumerable<decimal> SelecionarPrecosProduto(int codProduto)
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.PRODUTODETALHE, bool>> expression = (r => r.CODIGOPRODUTO == codProduto && r.DATADELETE == null);
            // Returns one price per live variant in database order, duplicates included, or an
            // empty list when none exist.
            var precos = this.Db.PRODUTODETALHE.AsNoTracking().Where(expression).Select(r => r.PRECOVENDA).ToList();
            return precos;
        }

        public bool VerificarApenasInterno(int codProdutoDetalhe)
        {
            // A variant counts as sold only inside combos or option steps when its product type is
            // 2, or when its type is 1, 5 or 3, it is off both MELDANIA and CARDAPIODIGITAL, and
            // it is still referenced by a live combo option or a live option-step answer. && binds
            // tighter than ||, so type 2 matches without the other checks.
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.PRODUTODETALHE, bool>> expression = (r => r.CODIGO == codProdutoDetalhe && (r.PRODUTOS.CODIGOPRODUTOTIPO == 2 || (r.PRODUTOS.CODIGOPRODUTOTIPO == 1 || r.PRODUTOS.CODIGOPRODUTOTIPO == 5 || r.PRODUTOS.CODIGOPRODUTOTIPO == 3) && r.MELDANIA == false && r.CARDAPIODIGITAL == false && (r.COMBOITEMOPCAO.Any(o => o.DATADELETE == null && o.COMBOITEM.DATADELETE == null) || r.WIZARDOPCOES.Any(o => o.DATADELETE == null && o.WIZARDPERGUNTAS.DATADELETE == null))));
            var any = this.Db.PRODUTODETALHE.AsNoTracking().Where(expression).Any();
            return any;
        }
    }
}
