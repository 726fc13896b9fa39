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
    /// Repository for the terms (days, fee) of a payment method per card operator
    /// (FORMAPAGAMENTOPRAZO); its key is the pair method and operator, looked up here by the method.
    /// </summary>
    public class FormaPagamentoPrazoRepository : EFCrudRepository<FORMAPAGAMENTOPRAZO, int, ConsumerContext>, IFormaPagamentoPrazoRepository
    {
        public FormaPagamentoPrazoRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<FORMAPAGAMENTOPRAZO, bool>> GetExpression(int id)
        {
            return r => r.CODIGOFORMAPAGAMENTO == id;
        }

        public IEnumerable<FORMAPAGAMENTOPRAZO> ListarAtivasPorForma(int codFormaPagamento)
        {
            return Db.FORMAPAGAMENTOPRAZO.AsNoTracking()
                .Where(r => r.CODIGOFORMAPAGAMENTO == codFormaPagamento && r.DATADELETE == null)
                .OrderBy(r => r.CODIGOOPERADORACARTAO)
                .ToList();
        }
    }
}
