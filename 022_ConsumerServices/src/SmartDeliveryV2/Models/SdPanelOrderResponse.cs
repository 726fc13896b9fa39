/*
 * Maps orders into panel rows that show status, key times and, when the order belongs to a
 * delivery group, the group id and its position in that group.
 */
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.SmartDeliveryV2.Models
{
    public class SdPanelOrderResponse
    {
        public int orderId { get; set; }
        public string orderCustomerName { get; set; }
        public string orderAddress { get; set; }
        public string orderOrigin { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public string orderStatus { get; set; }
        public int? groupId { get; set; }
        public int? sequence { get; set; }
        public DateTime orderCreatedDateTime { get; set; }
        public DateTime? orderPreparationDateTime { get; set; }
        public DateTime? orderReadyDateTime { get; set; }
        public DateTime? orderDispatchDateTime { get; set; }

        /// <summary>
        /// CONTATOS, DELIVERY and ENDERECODB must be non-null. PEDIDOORIGEM and PEDIDOGRUPOENTREGA
        /// are optional and leave their fields null when missing.
        /// </summary>
        public static SdPanelOrderResponse ConvertFrom(PEDIDOS pedidoDb)
        {
            var orderModel = new SdPanelOrderResponse();
            orderModel.orderId = pedidoDb.CODIGO;
            orderModel.orderCreatedDateTime = pedidoDb.DATAABERTURA;
            orderModel.orderCustomerName = pedidoDb.CONTATOS.NOME;
            orderModel.orderAddress = pedidoDb.DELIVERY.ENDERECO + ", " + pedidoDb.DELIVERY.NUMERO + ", " + pedidoDb.DELIVERY.BAIRRO;
            orderModel.orderOrigin = pedidoDb.PEDIDOORIGEM?.DESCRICAO;
            orderModel.lat = pedidoDb.DELIVERY.ENDERECODB.LAT != null ? (double)pedidoDb.DELIVERY.ENDERECODB.LAT : 0;
            orderModel.lng = pedidoDb.DELIVERY.ENDERECODB.LON != null ? (double)pedidoDb.DELIVERY.ENDERECODB.LON : 0;
            orderModel.orderStatus = pedidoDb.DELIVERY.STATUS;
            // With no group link, both groupId and sequence are null, and that is how an ungrouped
            // order shows.
            orderModel.groupId = pedidoDb.PEDIDOGRUPOENTREGA?.CODIGOGRUPOENTREGA;
            orderModel.sequence = pedidoDb.PEDIDOGRUPOENTREGA?.SEQUENCIA;
            orderModel.orderPreparationDateTime = pedidoDb.DELIVERY.PREPAROINICIADOEM;
            orderModel.orderReadyDateTime = pedidoDb.DELIVERY.PRONTOPARARETIRADAEM;
            orderModel.orderDispatchDateTime = pedidoDb.DELIVERY.SAIUENTREGAEM;
            return orderModel;

        }

        /// <summary>
        /// ToList runs the query once before mapping. An empty query gives an empty list.
        /// </summary>
        public static List<SdPanelOrderResponse> ConvertFromList(IQueryable<PEDIDOS> pedidosDb)
        {
            var modelList = new List<SdPanelOrderResponse>();
            foreach (var pedidoDb in pedidosDb.ToList())
            {
                modelList.Add(ConvertFrom(pedidoDb));
            }
            return modelList;
        }
    }
}
