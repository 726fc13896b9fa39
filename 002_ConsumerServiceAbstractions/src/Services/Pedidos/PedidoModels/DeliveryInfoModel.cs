/*
 * Holds delivery details for an order view: the schedule, client, address, delivery status, source
 * provider and delivery type. The nested models are null unless filled, and AgendadoPara and
 * CodigoCliente are nullable.
 */
using System;
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class DeliveryInfoModel
    {
        public DateTime? AgendadoPara { get; set; }
        public int? CodigoCliente { get; set; }
        public bool Editavel { get; set; }
        public EnderecoDeliveryModel EnderecoDelivery { get; set; }
        public bool IsMarketplace { get; set; }
        public ProvedorOrigemModel ProvedorOrigem { get; set; }
        public StatusDeliveryModel StatusDelivery { get; set; }
        public EntregaTipos TipoEntregaEnum { get; set; }
    }
}
