/*
 * Copies an order origin record (PEDIDOORIGEM) into its model using only the generic MapObject
 * property copy.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoOrigemModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos.Mappers
{
    public static class MapperPedidoOrigem
    {
        public static PedidoOrigemModel Map(this PEDIDOORIGEM source)
        {
            return source.MapObject<PedidoOrigemModel>();
        }
    }
}
