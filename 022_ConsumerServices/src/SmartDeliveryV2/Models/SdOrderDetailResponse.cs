/*
 * Builds the full view of one delivery order from a PEDIDOS entity and its related delivery,
 * address, origin, contact and delivery person records. Status, times and address come from
 * DELIVERY, and the amounts come from the order itself.
 */
using CALVONO.Consumer.Data.Entities;
using System;

namespace Consumer.Services.SmartDeliveryV2.Models
{
    public class SdOrderDetailResponse
    {
        public int orderId { get; set; }
        public string orderCustomerName { get; set; }
        public string orderCustomerPhone { get; set; }
        public string orderCustomerEmail { get; set; }
        public string orderAddress { get; set; }
        public string orderOrigin { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public string orderDeliveryMan { get; set; }
        public DateTime orderCreatedDateTime { get; set; }
        public string orderStatus { get; set; }
        public DateTime? orderReadyDateTime { get; set; }
        public DateTime? orderPreparationDateTime { get; set; }
        public DateTime? orderPreparationLimitDateTime { get; set; }
        public DateTime? orderDispatchDateTime { get; set; }
        public DateTime? orderDispatchLimitDateTime { get; set; }
        public DateTime? orderDeliveryDateTime { get; set; }
        public DateTime? orderDeliveryLimitDateTime { get; set; }
        public decimal orderSubtotalPrice { get; set; }
        public decimal orderDeliveryFee { get; set; }
        public decimal orderTotalPrice { get; set; }

        /// <summary>
        /// DELIVERY, its ENDERECODB and PEDIDOORIGEM must be non-null, because they are read
        /// without null checks. A missing contact or delivery person only leaves those fields null.
        /// </summary>
        public static SdOrderDetailResponse ConvertFrom(PEDIDOS pedidoDb)
        {
            var orderModel = new SdOrderDetailResponse();
            orderModel.orderId = pedidoDb.CODIGO;
            orderModel.orderCreatedDateTime = pedidoDb.DATAABERTURA;
            orderModel.orderStatus = pedidoDb.DELIVERY.STATUS;
            orderModel.orderReadyDateTime = pedidoDb.DELIVERY.PRONTOPARARETIRADAEM;

            orderModel.orderCustomerName = pedidoDb.CONTATOS?.NOME;
            orderModel.orderCustomerEmail = pedidoDb.CONTATOS?.EMAIL;
            orderModel.orderCustomerPhone = pedidoDb.CONTATOS?.FONEPRINCIPAL;

            orderModel.orderOrigin = pedidoDb.PEDIDOORIGEM.DESCRICAO;
            // Joins street, number and district with a comma and a space. A null part becomes
            // empty, so a missing number gives "street, , district".
            orderModel.orderAddress = pedidoDb.DELIVERY.ENDERECO + ", " + pedidoDb.DELIVERY.NUMERO + ", " + pedidoDb.DELIVERY.BAIRRO;
            // Missing coordinates become 0, so a point at 0,0 and a missing point look the same.
            orderModel.lat = pedidoDb.DELIVERY.ENDERECODB.LAT != null ? (double)pedidoDb.DELIVERY.ENDERECODB.LAT : 0;
            orderModel.lng = pedidoDb.DELIVERY.ENDERECODB.LON != null ? (double)pedidoDb.DELIVERY.ENDERECODB.LON : 0;

            orderModel.orderDeliveryMan = pedidoDb.CONTATOSCOLABORADOR?.NomeTelefone;

            orderModel.orderDeliveryDateTime = pedidoDb.DELIVERY.ENTREGUEEM;
            orderModel.orderDeliveryLimitDateTime = pedidoDb.DELIVERY.ENTREGAPREVISTAEM;
            orderModel.orderDispatchDateTime = pedidoDb.DELIVERY.SAIUENTREGAEM;
            // This mapping always sends the dispatch limit as null.
            orderModel.orderDispatchLimitDateTime = null;

            orderModel.orderPreparationDateTime = pedidoDb.DELIVERY.PREPAROINICIADOEM;
            orderModel.orderPreparationLimitDateTime = pedidoDb.DELIVERY.PREPAROPREVISTOEM;

            orderModel.orderDeliveryFee = pedidoDb.VALORENTREGA;
            // Only the items subtotal has a fallback: null becomes 0. The fee and the final value
            // are copied as they are.
            orderModel.orderSubtotalPrice = pedidoDb.VALORTOTALITENS ?? 0;
            orderModel.orderTotalPrice = pedidoDb.ValorFinal;

            return orderModel;
        }
    }
}
