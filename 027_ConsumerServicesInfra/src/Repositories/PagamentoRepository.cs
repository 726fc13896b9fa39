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
    /// <summary>Repository for payments (PAGAMENTOS); a payment is active while DATADELETE is null.</summary>
    public class PagamentoRepository : EFCrudRepository<PAGAMENTOS, int, ConsumerContext>, IPagamentoRepository
    {
        public PagamentoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PAGAMENTOS, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public bool VerificarPagamentoAtivo(int codPedido)
        {
            return Db.PAGAMENTOS.Any(r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null);
        }

        /// <summary>The order's payments, tracked, in the order they were made.</summary>
        public IEnumerable<PAGAMENTOS> ListarPedido(int codPedido, bool apenasAtivos)
        {
            return Db.PAGAMENTOS
                .Where(r => r.CODIGOPEDIDO == codPedido && (!apenasAtivos || r.DATADELETE == null))
                .OrderBy(r => r.CODIGO)
                .ToList();
        }

        public IEnumerable<int> ListarCodigoPedido(int codPedido, bool apenasAtivos)
        {
            return Db.PAGAMENTOS
                .Where(r => r.CODIGOPEDIDO == codPedido && (!apenasAtivos || r.DATADELETE == null))
                .OrderBy(r => r.CODIGO)
                .Select(r => r.CODIGO)
                .ToList();
        }

        /// <summary>
        /// True when an active payment already carries this value, note and authorization number
        /// (and NSU, when one is given), so an integrated payment is not recorded twice.
        /// </summary>
        public bool VerificarPagamentoIntegrado(decimal valor, string observacao, string numeroAutorizacao, long? nsuTransacao)
        {
            var consulta = Db.PAGAMENTOS.Where(r => r.DATADELETE == null && r.VALOR == valor
                && r.OBSERVACAO == observacao && r.NUMEROAUTORIZACAOCARTAO == numeroAutorizacao);
            if (nsuTransacao.HasValue)
            {
                var nsu = nsuTransacao.Value;
                consulta = consulta.Where(r => r.NSUTRANSACAO == nsu);
            }

            return consulta.Any();
        }

        /// <summary>The cash register of the order's latest active payment made in one; null when none was.</summary>
        public CAIXA SelecionarUltimoCaixaPedido(int codPedido)
        {
            var codCaixa = Db.PAGAMENTOS
                .Where(r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null && r.CODIGOCAIXA != null)
                .OrderByDescending(r => r.CODIGO)
                .Select(r => r.CODIGOCAIXA)
                .FirstOrDefault();

            return codCaixa == null ? null : Db.CAIXA.FirstOrDefault(r => r.CODIGO == codCaixa.Value);
        }
    }
}
