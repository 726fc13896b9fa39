/*
 * Adds queries by client or order code; ListarExtrato takes a date range whose ends may each be
 * null, plus an int row limit.
 */
using System;
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CONTACORRENTE keyed by int.
    /// </summary>
    public interface IContaCorrenteRepository : ICrudRepository<CONTACORRENTE, int>
    {
        IEnumerable<CONTACORRENTE> ListarExtrato(int codigoCliente, DateTime? dataIni, DateTime? dataFim, int limit);
        IEnumerable<CONTACORRENTE> ListarPorPedido(int codPedido);
        /// <summary>
        /// Returns a single row, not a sequence, for the client code.
        /// </summary>
        CONTACORRENTE SelecionarUltimoCliente(int codCliente);
    }
}
