using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;

namespace Consumer.ServiceAbstractions.Services.Promocoes
{
    /// <summary>
    /// Loyalty (cashback) movements of an order.
    /// </summary>
    public interface IFidelidadeService
    {
        IExecutionResponse EstornarResgatePedidoCancelado(int codPedido, EstornoExtratoParam param);
    }
}
