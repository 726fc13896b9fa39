/*
 * Links orders and delivery groups in both directions, from an order to its group code and back.
 */
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    public interface IPedidoGrupoEntregaRepository : ICrudRepository<PEDIDOGRUPOENTREGA, int>
    {
        /// <summary>
        /// The int? return means callers must handle a null result.
        /// </summary>
        int? SelecionarCodigoGrupoEntrega(int codPedido);

        IEnumerable<int> ListarCodigoPedido(int codGrupoEntrega);
    }
}
