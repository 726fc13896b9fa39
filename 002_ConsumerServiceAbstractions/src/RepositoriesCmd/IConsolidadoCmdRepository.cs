/*
 * Per-client order queries: general order info, and consolidated order data from a start date
 * onward.
 */
using System;
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd.ConsolidadoCmd;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IConsolidadoCmdRepository : IRepository
    {
        IEnumerable<InfoPedidoGeral> SelecionarInfoGeralPedido(int codCliente);

        /// <summary>
        /// Only this query is bounded by a date.
        /// </summary>
        IEnumerable<InfoPedidoConsolidado> SelecionarConsolidadoPedido(int codCliente, DateTime inicioEm);
    }
}
