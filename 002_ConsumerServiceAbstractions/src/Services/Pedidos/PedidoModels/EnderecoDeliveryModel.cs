/*
 * Holds a delivery address: an optional code, the street text, and a nullable latitude and
 * longitude.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class EnderecoDeliveryModel
    {
        public int? Codigo { get; set; }
        public double? Latitude { get; set; }
        public string Logradouro { get; set; }
        public double? Longitude { get; set; }
    }
}
