/*
 * Declares two queries for one order code: an item summary object and a nullable decimal sum of
 * main items.
 */
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IPedidoItemCmdRepository : IRepository
    {
        ResumoItens SelecionarResumo(int codPedido);
        decimal? SomarItensPrincipais(int codPedido);
    }
}
