using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PEDIDOIMPRESSAO keyed by int; apenasPendentes limits results to entries not
    /// yet printed.
    /// </summary>
    public interface IPedidoImpressaoRepository : ICrudRepository<PEDIDOIMPRESSAO, int>
    {
        /// <summary>
        /// Selecionar os dados de impressão do pedido
        /// </summary>
        /// <param name="codPedido">código do pedido</param>
        /// <param name="apenasPendentes">informar se serão filtrados apenas itens não impressos</param>
        IEnumerable<PEDIDOIMPRESSAO> ListarPedido(int codPedido, bool apenasPendentes);
    }
}
