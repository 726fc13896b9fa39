/*
 * Aplicar is 0, Remover is 1, and Soma aliases Aplicar.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public enum OpcoesDesconto
    {
        Aplicar,
        Remover,
        Soma = Aplicar
    }
}
