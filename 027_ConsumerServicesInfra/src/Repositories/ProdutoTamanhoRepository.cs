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
    /// <summary>Repository for the sizes of the custom-product settings (PRODUTOTAMANHO).</summary>
    public class ProdutoTamanhoRepository : EFCrudRepository<PRODUTOTAMANHO, int, ConsumerContext>, IProdutoTamanhoRepository
    {
        public ProdutoTamanhoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PRODUTOTAMANHO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The active sizes the product is sold in (through its active details), by code.</summary>
        public IEnumerable<PRODUTOTAMANHO> SelecionarTamanhosProduto(int codProduto)
        {
            return Db.PRODUTOTAMANHO.AsNoTracking()
                .Where(r => r.DATADELETE == null && r.PRODUTODETALHE.Any(d => d.CODIGOPRODUTO == codProduto && d.DATADELETE == null))
                .OrderBy(r => r.CODIGO)
                .ToList();
        }

        /// <summary>
        /// Of the given codes, the active sizes never sent to the online catalogue whose
        /// custom-product setting was already sent, ascending.
        /// </summary>
        public IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos)
        {
            var lista = codigos?.ToList() ?? new List<int>();
            if (!lista.Any())
                return new List<int>();

            return Db.PRODUTOTAMANHO
                .Where(r => lista.Contains(r.CODIGO) && r.ULTIMOENVIOEM == null && r.DATADELETE == null
                    && r.PRODUTOPERSONALIZADO.ULTIMOENVIOEM != null && r.PRODUTOPERSONALIZADO.DATADELETE == null)
                .OrderBy(r => r.CODIGO)
                .Select(r => r.CODIGO)
                .ToList();
        }
    }
}
