/*
 * Holds the delivery app settings: on/off flag, restaurant id and QR code printing.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class AppEntregadorConfig
    {
        public bool Ativo { get; set; }
        public string RestaurantId { get; set; }
        public bool ImprimirQRCode { get; set; }
    }
}
