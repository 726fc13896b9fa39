/*
 * Declares sale queries driven by an ISelectParam filter, plus three per-order JSON removals, one
 * each for OrderIntegration, MeldaNia and iFood. The queries return sequences, except the item
 * validation lookup, which returns one object. The removals return int?, so callers must handle a
 * null result.
 */
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd;
using Consumer.ServiceAbstractions.Services.All;
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IVendaCmdRepository : IRepository
    {
        IEnumerable<PedidoInfo> SelecionarPedido(ISelectParam selParam);
        IEnumerable<PedidoDeliveryInfo> SelecionarPedidoDelivery(ISelectParam selParam);
        IEnumerable<int> SelecionarPedidoCodigo(ISelectParam selParam);
        IEnumerable<int> SelecionarPedidoCodigoPrimeiro(ISelectParam selParam);
        IEnumerable<int> SelecionarItensLancados(ISelectParam selParam);
        IEnumerable<PedidoJsonInfo> SelecionarPedidosRemoverJson(ISelectParam selParam);
        ItemPedidoValidacaoPromocao SelecionarItemPedidoValidacao(ISelectParam selParam);
        int? RemoverJsonPedidoOrderIntegration(int codPedido);
        int? RemoverJsonPedidoMeldaNia(int codPedido);
        int? RemoverJsonPedidoIFood(int codPedido);
    }
}
