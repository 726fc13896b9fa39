/*
 * Reduces orders to what grouping needs: id, customer name, address, coordinates and creation
 * time.
 */
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.SmartDeliveryV2.Models
{
    public class SdOrderToGroupResponse
    {
        public int orderId { get; set; }
        public string orderCustomerName { get; set; }
        public string orderAddress { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public DateTime orderCreatedDateTime { get; set; }

        /// <summary>
        /// CONTATOS, DELIVERY and ENDERECODB must all be non-null, because each is dereferenced
        /// directly. Null coordinates become 0, and the address parts are joined as in the detail
        /// mapping.
        /// </summary>
        public static SdOrderToGroupResponse ConvertFrom(PEDIDOS pedidoDb)
        {
            var orderModel = new SdOrderToGroupResponse();
            orderModel.orderId = pedidoDb.CODIGO;
            orderModel.orderCreatedDateTime = pedidoDb.DATAABERTURA;
            orderModel.orderCustomerName = pedidoDb.CONTATOS.NOME;
            orderModel.orderAddress = pedidoDb.DELIVERY.ENDERECO + ", " + pedidoDb.DELIVERY.NUMERO + ", " + pedidoDb.DELIVERY.BAIRRO;
            orderModel.lat = pedidoDb.DELIVERY.ENDERECODB.LAT != null ? (double)pedidoDb.DELIVERY.ENDERECODB.LAT : 0;
            orderModel.lng = pedidoDb.DELIVERY.ENDERECODB.LON != null ? (double)pedidoDb.DELIVERY.ENDERECODB.LON : 0;
            return orderModel;
        }

        /// <summary>
        /// ToList runs the query once before any mapping begins. An empty query gives an empty
        /// list.
        /// </summary>
        public static List<SdOrderToGroupResponse> ConvertFromList(IQueryable<PEDIDOS> pedidosDb)
        {
            var modelList = new List<SdOrderToGroupResponse>();
            foreach (var pedidoDb in pedidosDb.ToList())
            {
                modelList.Add(ConvertFrom(pedidoDb));
            }
            return modelList;
        }
    }
}
