/*
 * Maps delivery rows (DELIVERY) to the delivery DTO and to the info, address and status models
 * used by order services, plus a reverse copy from the DTO. A missing CODIGOTIPOENTREGA is given a
 * fallback type in every outward mapping. Coordinates come from the related address row only when
 * that row is present. MapDeliveryInfo and MapStatusDelivery read the parent order through
 * PEDIDOS, so that navigation must be loaded.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos.Mappers
{
    public static class MapperDelivery
    {
        public static DeliveryDto Map(this DELIVERY source)
        {
            var dest = source.MapObject<DeliveryDto>();
            if (source.CODIGOTIPOENTREGA.HasValue)
            {
                dest.TipoEntregaEnum = (CALVONO.Common.EntregaTipos)source.CODIGOTIPOENTREGA.Value;
            }
            else
            {
                dest.TipoEntregaEnum = CALVONO.Common.EntregaTipos.Delivery;
            }

            // Without an address row, Lat and Lon keep whatever MapObject produced.
            if (source.ENDERECODB != null)
            {
                dest.Lat = source.ENDERECODB.LAT;
                dest.Lon = source.ENDERECODB.LON;
            }

            return dest;
        }

        public static void Map(this DeliveryDto source, DELIVERY dest)
        {
            source.CopyPropertiesTo(dest);
        }

        public static DeliveryInfoModel MapDeliveryInfo(this DELIVERY source)
        {
            var dest = source.MapObject<DeliveryInfoModel>();
            dest.CodigoCliente = source.CODIGOCONTATO;
            if (source.CODIGOTIPOENTREGA.HasValue)
            {
                dest.TipoEntregaEnum = (CALVONO.Common.EntregaTipos)source.CODIGOTIPOENTREGA;
            }
            else
            {
                dest.TipoEntregaEnum = CALVONO.Common.EntregaTipos.Delivery;
            }


            // The delivery is editable only while its order has neither a closing date nor a
            // deletion date.
            dest.Editavel = !source.PEDIDOS.DATAFECHAMENTO.HasValue && !source.PEDIDOS.DATADELETE.HasValue;

            // AgendadoPara is filled only for scheduled deliveries; otherwise it keeps the value
            // set by MapObject.
            if (source.AGENDADO)
            {
                dest.AgendadoPara = source.ENTREGAPREVISTAEM;
            }

            return dest;
        }

        public static EnderecoDeliveryModel MapEnderecoDelivery(this DELIVERY source)
        {
            var dest = source.MapObject<EnderecoDeliveryModel>();
            dest.Codigo = source.CODIGOENDERECO;
            dest.Logradouro = source.ENDERECO;
            dest.Latitude = source.ENDERECODB?.LAT;
            dest.Longitude = source.ENDERECODB?.LON;
            return dest;
        }

        public static StatusDeliveryModel MapStatusDelivery(this DELIVERY source)
        {
            // Here a null type code falls back to the numeric value 2, and the start time is taken
            // from the order's opening date.
            return new StatusDeliveryModel
            {
                TipoEntrega = (CALVONO.Common.EntregaTipos)(source.CODIGOTIPOENTREGA ?? 2),
                StatusAtual = source.STATUS,
                IniciadoEm = source.PEDIDOS.DATAABERTURA,
                PreparoIniciadoEm = source.PREPAROINICIADOEM,
                ProntoParaRetiradaEm = source.PRONTOPARARETIRADAEM,
                SaiuEntregaEm = source.SAIUENTREGAEM,
                EntregueEm = source.ENTREGUEEM
            };
        }
    }
}
