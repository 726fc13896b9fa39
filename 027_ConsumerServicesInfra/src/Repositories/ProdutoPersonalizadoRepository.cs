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
    /// Repository for the custom-product settings (PRODUTOPERSONALIZADO: pizza-like products sold
    /// by size and parts), each with its sizes (PRODUTOTAMANHO).
    /// </summary>
    public class ProdutoPersonalizadoRepository : EFCrudRepository<PRODUTOPERSONALIZADO, int, ConsumerContext>, IProdutoPersonalizadoRepository
    {
        public ProdutoPersonalizadoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PRODUTOPERSONALIZADO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>
        /// The active settings with at least one active size; with somentePersonalizavel, only
        /// those whose active sizes are sold by an active customizable product.
        /// </summary>
        public IEnumerable<PRODUTOPERSONALIZADO> ListarComTamanhoAtivo(bool somentePersonalizavel)
        {
            var consulta = Db.PRODUTOPERSONALIZADO.AsNoTracking().Where(r => r.DATADELETE == null);
            consulta = somentePersonalizavel
                ? consulta.Where(r => r.PRODUTOTAMANHO.Any(t => t.DATADELETE == null
                    && t.PRODUTODETALHE.Any(d => d.DATADELETE == null && d.PRODUTOS.PERSONALIZAVEL)))
                : consulta.Where(r => r.PRODUTOTAMANHO.Any(t => t.DATADELETE == null));

            return consulta.OrderBy(r => r.DESCRICAO).ToList();
        }

        /// <summary>Of the given codes, the active settings never sent to the online catalogue, ascending.</summary>
        public IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos)
        {
            var lista = codigos?.ToList() ?? new List<int>();
            if (!lista.Any())
                return new List<int>();

            return Db.PRODUTOPERSONALIZADO
                .Where(r => lista.Contains(r.CODIGO) && r.ULTIMOENVIOEM == null && r.DATADELETE == null)
                .OrderBy(r => r.CODIGO)
                .Select(r => r.CODIGO)
                .ToList();
        }
    }
}
