using CALVONO.Common;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;

namespace Consumer.ServiceAbstractions.Services.Promocoes
{
    /// <summary>
    /// Promotions that apply to the items of an order.
    /// </summary>
    public interface IPromocaoService
    {
        SingleResponse<PromocaoAtiva> VerificarPromocaoAtiva(int codProdutoDetalhe, PedidoOrigens origemItem);

        SingleResponse<int> VerificarQtdPromocao(int codPedido, VerificarPromocaoAplicadaParam param);
    }
}
