/*
 * Optional latitude and longitude for updating a customer's location.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels
{
    public class AtualizacaoGeolocalizacaoParam
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
