/*
 * Validation result: Sucesso is 0, the default; CaixaFechado is 1 and LimitePedido 2.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public enum ResultadosValidacao
    {
        Sucesso,
        CaixaFechado,
        LimitePedido
    }
}
