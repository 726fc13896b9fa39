/*
 * Declares command-side order queries keyed by an integer order code, plus customer purchase
 * rankings counted from a start date.
 */
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IPedidoCmdRepository : IRepository
    {
        string SelecionarTag(int codPedido);
        string SelecionarContaSolicitada(int codPedido);
        PedidoFechamentoInfo SelecionarEstadoFechamento(int codPedido);
        int SelecionarSenhaUnica();

        /// <summary>
        /// The nullable return leaves room for no product, so callers must check HasValue before
        /// using the code.
        /// </summary>
        int? SelecionarProdutoMaisComprado(int codCliente, DateTime inicioEm);
        IEnumerable<int?> SelecionarProdutosMaisComprados(int codCliente, DateTime inicioEm, int primeiros);
    }
}
