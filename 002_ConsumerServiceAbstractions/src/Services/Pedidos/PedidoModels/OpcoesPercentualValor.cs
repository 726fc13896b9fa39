/*
 * Percentual is 0, the default, and Valor is 1.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public enum OpcoesPercentualValor
    {
        Percentual,
        Valor
    }
}
