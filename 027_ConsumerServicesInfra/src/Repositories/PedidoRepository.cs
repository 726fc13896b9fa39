using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.Repositories.PedidoModels;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for orders (PEDIDOS). An order is open while DATAFECHAMENTO and DATADELETE are
    /// null; NUMERO is its table, tab or ticket number.
    /// </summary>
    public class PedidoRepository : EFCrudRepository<PEDIDOS, int, ConsumerContext>, IPedidoRepository
    {
        public PedidoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PEDIDOS, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public PEDIDOS SelecionarPrimeiro()
        {
            return Db.PEDIDOS.AsNoTracking().OrderBy(r => r.CODIGO).FirstOrDefault();
        }

        public PEDIDOS SelecionarUltimo()
        {
            return Db.PEDIDOS.AsNoTracking().OrderByDescending(r => r.CODIGO).FirstOrDefault();
        }

        /// <summary>The order, tracked; null when the code does not exist.</summary>
        public PEDIDOS Selecionar(int codPedido)
        {
            return Db.PEDIDOS.FirstOrDefault(r => r.CODIGO == codPedido);
        }

        /// <summary>The open order with this number (the newest one, should there be several).</summary>
        public PEDIDOS SelecionarNumeroAberto(int numero)
        {
            return Db.PEDIDOS
                .Where(r => r.NUMERO == numero && r.DATAFECHAMENTO == null && r.DATADELETE == null)
                .OrderByDescending(r => r.CODIGO)
                .FirstOrDefault();
        }

        /// <summary>The orders opened within the period (both ends included), by code.</summary>
        public IEnumerable<PEDIDOS> ListarPeriodo(Intervalo<DateTime> periodo)
        {
            var inicio = periodo.Inicio;
            var termino = periodo.Termino;
            return Db.PEDIDOS.AsNoTracking()
                .Where(r => r.DATAABERTURA >= inicio && r.DATAABERTURA <= termino)
                .OrderBy(r => r.CODIGO)
                .ToList();
        }

        /// <summary>The codes of the orders whose bill print was requested and not yet done.</summary>
        public IEnumerable<int> ListarCodigoAguardandoImpressao()
        {
            return Db.PEDIDOS.ListarPedidosAguardandoImpressao().OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList();
        }

        /// <summary>The first qtd codes of the live orders carrying one of the tags, oldest first.</summary>
        public IEnumerable<int> ListarCodigosMobilePorTag(int qtd, params string[] tags)
        {
            var lista = tags?.ToList() ?? new List<string>();
            if (!lista.Any())
                return new List<int>();

            return Db.PEDIDOS
                .Where(r => lista.Contains(r.TAG) && r.DATADELETE == null)
                .OrderBy(r => r.CODIGO)
                .Select(r => r.CODIGO)
                .Take(qtd)
                .ToList();
        }

        /// <summary>The order's number; null when the order does not exist.</summary>
        public InfoPedidoNumero SelecionarNumero(int codPedido)
        {
            return Db.PEDIDOS
                .Where(r => r.CODIGO == codPedido)
                .Select(r => new InfoPedidoNumero { Numero = r.NUMERO })
                .FirstOrDefault();
        }

        /// <summary>The open table and tab orders.</summary>
        public IEnumerable<PEDIDOS> ListarMesasOuComandasAbertos()
        {
            return Db.PEDIDOS.ListarMesasOuComandasAbertos().ToList();
        }
    }
}
