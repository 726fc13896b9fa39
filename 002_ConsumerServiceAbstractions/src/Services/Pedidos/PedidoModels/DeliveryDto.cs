/*
 * Holds an order's delivery contact and address, with coordinates and the delivery type. Phones,
 * house number and postal code are strings, so their text is kept as given.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class DeliveryDto
    {
        public string Nome { get; set; }
        public string FonePrincipal { get; set; }
        public string FoneCelular { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public string Referencia { get; set; }
        public string Cidade { get; set; }
        public string UF { get; set; }
        /// <summary>
        /// Latitude and longitude are nullable, so null means no coordinates rather than 0,0.
        /// </summary>
        public double? Lat { get; set; }
        public double? Lon { get; set; }
        public EntregaTipos TipoEntregaEnum { get; set; }
    }
}
