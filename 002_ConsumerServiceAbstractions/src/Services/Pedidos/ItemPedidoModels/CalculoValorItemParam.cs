/*
 * QuantidadePai is nullable, so an absent parent quantity differs from zero.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class CalculoValorItemParam
    {
        public decimal? QuantidadePai { get; set; }
        public bool AtribuirMinimo { get; set; }
    }
}
