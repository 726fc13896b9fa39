/*
 * Copies an order print record (PEDIDOIMPRESSAO) into its print model through the generic
 * MapObject copy alone, with no field adjustments.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos.Mappers
{
    public static class MapperPedidoImpressao
    {
        public static ImpressaoPedidoModel Map(this PEDIDOIMPRESSAO source)
        {
            return source.MapObject<ImpressaoPedidoModel>();
        }
    }
}
