/*
 * Sort orders for client rankings, by quantity or by average ticket.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public enum OrdenacaoClientes
    {
        PorQuantidade = 0,

        PorTicketMedio = 1,
    }
}
