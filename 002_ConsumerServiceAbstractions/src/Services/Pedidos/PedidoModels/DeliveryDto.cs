using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class DeliveryDto
    {
        public double? Lat { get; set; }
        public double? Lon { get; set; }
        public EntregaTipos TipoEntregaEnum { get; set; }
    }
}
