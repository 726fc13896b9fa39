/*
 * Holds a percentage and an amount, both nullable, so either can be given alone.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PercentualValor
    {
        public decimal? Percentual { get; set; }
        public decimal? Valor { get; set; }
    }
}
