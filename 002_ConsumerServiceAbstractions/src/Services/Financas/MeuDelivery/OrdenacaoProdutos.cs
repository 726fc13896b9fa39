/*
 * Sort orders for product rankings: quantity, accumulated profit or margin.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public enum OrdenacaoProdutos
    {
        PorQuantidade = 0,

        PorLucroAcumulado = 1,

        PorMargem = 2,
    }
}
