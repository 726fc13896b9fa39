/*
 * Adds contact queries: delivery client search views with an optional reference date, collaborator
 * lookups by function code, and single-contact selections by client, collaborator or order code.
 */
using System;
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CONTATOS keyed by int.
    /// </summary>
    public interface IContatoRepository : ICrudRepository<CONTATOS, int>
    {
        IEnumerable<ClienteSearchView> ListarClientesDelivery(DateTime? dataRef);
        /// <summary>
        /// Takes both a flag and a nullable function code, whereas SelecionarColaborador requires a
        /// non-null function code.
        /// </summary>
        IEnumerable<CONTATOS> ListarColaboradores(bool todasFuncoes, int? codFuncao);
        IEnumerable<CONTATOS> ListarComContaCorrente();
        IEnumerable<CONTATOS> ListarSecundarios(int codContatoPrincipal);
        CONTATOS SelecionarCliente(int codCliente, bool somenteAtivos);
        CONTATOS SelecionarColaborador(int codContato, bool somenteAtivos, int codFuncao);
        CONTATOS SelecionarPorPedido(int codPedido);
    }
}
