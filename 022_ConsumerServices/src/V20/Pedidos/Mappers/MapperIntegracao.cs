/*
 * Turns delivery-integration records into integration info and fault-item models, passing order
 * data through PedidoIntegracaoModel before it reaches IntegracaoInfoModel.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos.Mappers
{
    public static class MapperIntegracao
    {
        /// <summary>
        /// Chains two MapObject calls: the provider view model is copied to PedidoIntegracaoModel
        /// first, and that result is then copied to IntegracaoInfoModel.
        /// </summary>
        public static IntegracaoInfoModel MapPedidoIntegracao(this Consumer.Services.PedidoOnline.vmPedidoProvider source)
        {
            return source.MapObject<PedidoIntegracaoModel>().MapObject<IntegracaoInfoModel>();
        }

        public static IntegracaoInfoModel MapPedidoIntegracao(this DeliveryIntegration.Domain.Entities.OrderIntegration source)
        {
            // The renamed fields are set on the intermediate model so that the second MapObject
            // call can carry them into the returned model.
            var dest = source.MapObject<PedidoIntegracaoModel>();
            dest.OrderId = source.ID;
            dest.Cancelado = source.ISCANCELED;
            dest.PermiteEntrega = source.ISSHIPPABLE;
            var modelRetorno = dest.MapObject<IntegracaoInfoModel>();
            // The source provider is built straight from DELIVERYHUBPROVIDER after the copy, so
            // that navigation must be loaded.
            modelRetorno.ProvedorOrigem = new ProvedorOrigemModel
            {
                Codigo = source.DELIVERYHUBPROVIDER.ID,
                Nome = source.DELIVERYHUBPROVIDER.NAME
            };
            return modelRetorno;
        }

        public static ItemNaoIntegradoModel MapItemNaoIntegrado(this DeliveryIntegration.Domain.Entities.OrderIntegrationFaultItems source)
        {
            var dest = source.MapObject<ItemNaoIntegradoModel>();
            dest.Nome = source.NAME;
            dest.Quantidade = source.QUANTITY;
            dest.Preco = source.PRICE;
            dest.Revisado = source.REVIEWED;
            dest.DataUpdate = source.UPDATEDAT;
            // The fault details become the item's observation.
            dest.Observacao = source.FAULTDETAILS;
            return dest;
        }
    }
}
