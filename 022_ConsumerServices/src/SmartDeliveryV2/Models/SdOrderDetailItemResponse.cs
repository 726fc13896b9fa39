/*
 * Maps order item rows into a tree of items and their sub-items, and computes prices from that
 * tree. ConvertFrom and ConvertFromList call each other, going down through ITENSPEDIDOFILHOS
 * until an item has no children.
 */
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;
using System.Linq;
namespace Consumer.Services.SmartDeliveryV2.Models
{
    public class SdOrderDetailItemResponse
    {
        public int itemId { get; set; }
        public string itemName { get; set; }
        public decimal itemQuantity { get; set; }
        public decimal itemPrice { get; set; }
        public int? itemType { get; set; }
        public List<SdOrderDetailItemResponse> subItens { get; set; }

        /// <summary>
        /// Uses each child's own quantity times price, so grandchildren are not part of this sum.
        /// It is 0 when subItens is null. Example: children 2 × 1.50 and 1 × 3.00 give 6.00.
        /// </summary>
        public decimal subItensTotalPrice => subItens?.Sum(s => s.itemQuantity * s.itemPrice) ?? 0;
        /// <summary>
        /// Example: quantity 1 at price 20 plus children worth 6.00 gives 26.00.
        /// </summary>
        public decimal itemTotalPrice => this.itemQuantity * this.itemPrice + this.subItensTotalPrice;

        public static SdOrderDetailItemResponse ConvertFrom(ITENSPEDIDO itemPedidoDb)
        {
            var model = new SdOrderDetailItemResponse();
            model.itemId = itemPedidoDb.CODIGO;
            model.itemName = itemPedidoDb.NOMEPRODUTO;
            // A null unit price or quantity becomes 0, which makes this item's own part of the
            // total 0.
            model.itemPrice = itemPedidoDb.VALORUNITARIO ?? 0;
            model.itemQuantity = itemPedidoDb.QUANTIDADE ?? 0;
            model.itemType = itemPedidoDb.CODIGOITEMPEDIDOTIPO;
            model.subItens = ConvertFromList(itemPedidoDb.ITENSPEDIDOFILHOS.Listar());
            return model;
        }

        public static List<SdOrderDetailItemResponse> ConvertFromList(IEnumerable<ITENSPEDIDO> itensPedido)
        {
            var modelList = new List<SdOrderDetailItemResponse>();
            foreach (var itemPedido in itensPedido)
            {
                modelList.Add(ConvertFrom(itemPedido));
            }
            return modelList;
        }
    }
}
