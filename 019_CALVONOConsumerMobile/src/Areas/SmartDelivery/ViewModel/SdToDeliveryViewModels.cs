/*
 * Converts SdGroupResponse results into view models for route groups and their orders. Each group
 * copies its id, delivery person and items, and each item is mapped by
 * SdToDeliveryItemViewModel.ConvertFrom. An item's status text and CSS class are derived from
 * which of its timestamps are set. Groups override Equals and GetHashCode and expose the hash as a
 * property; the hash covers the full contents of every item, while Equals compares the item list
 * by reference.
 */
using Consumer.Resources.Mobile.SmartDelivery.ViewModel;
using CALVONO.Common.Mapas;
using System;
using System.Collections.Generic;
using System.Web;
using Consumer.Services.SmartDeliveryV2.Models;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel
{
    public class SdToDeliveryItemViewModel
    {
        public int orderId { get; set; }
        public int? sequence { get; set; }
        public string orderDeliveryAddress { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public System.DateTime orderCreatedDateTime { get; set; }
        public System.DateTime? orderDispatchDateTime { get; set; }
        public System.DateTime? orderDispatchLimitDateTime { get; set; }
        public System.DateTime? orderDeliveryDateTime { get; set; }
        public System.DateTime? orderDeliveryLimitDateTime { get; set; }
        /// <summary>
        /// The delivery time takes precedence: an order with a delivery time reads "Entregue" even
        /// without a dispatch time, an order with only a dispatch time reads "Em rota", and one
        /// with neither reads "Pendente".
        /// </summary>
        public string orderDeliveryStatus => orderDeliveryDateTime.HasValue ? "Entregue" : (orderDispatchDateTime.HasValue ? "Em rota" : "Pendente");
        /// <summary>
        /// Uses the same precedence as orderDeliveryStatus, so the text and the class chosen for
        /// one item always correspond.
        /// </summary>
        public string orderDeliveryStatusCss => orderDeliveryDateTime.HasValue ? "sd-textgreencolor" : (orderDispatchDateTime.HasValue ? "text-warning" : "text-white-50");

        /// <summary>
        /// Copies ten fields one to one; the response's customer name has no counterpart in this
        /// view model.
        /// </summary>
        public static SdToDeliveryItemViewModel ConvertFrom(SdGroupItemResponse response)
        {
            return new SdToDeliveryItemViewModel()
            {
                lat = response.lat,
                lng = response.lng,
                orderDeliveryAddress = response.orderDeliveryAddress,
                orderCreatedDateTime = response.orderCreatedDateTime,
                orderDeliveryDateTime = response.orderDeliveryDateTime,
                orderDeliveryLimitDateTime = response.orderDeliveryLimitDateTime,
                orderDispatchDateTime = response.orderDispatchDateTime,
                orderDispatchLimitDateTime = response.orderDispatchLimitDateTime,
                orderId = response.orderId,
                sequence = response.sequence
            };
        }

        /// <summary>
        /// Keeps the input order, which matters because the group hash depends on item order.
        /// </summary>
        public static List<SdToDeliveryItemViewModel> ConvertFromList(IEnumerable<SdGroupItemResponse> items)
        {
            List<SdToDeliveryItemViewModel> itemList = new List<SdToDeliveryItemViewModel>();

            foreach (var item in items)
            {
                itemList.Add(ConvertFrom(item));
            }

            return itemList;
        }
    }

    public class SdToDeliveryGroupViewModel
    {
        public int groupId { get; set; }
        public System.DateTime groupCreatedAt { get; set; }
        public string groupCreatedBy { get; set; }
        public string groupDeliveryManName { get; set; }
        public string groupDeliveryManPhone { get; set; }
        public List<SdToDeliveryItemViewModel> items { get; set; }
        public int groupQuantityOfOrders => this.items?.Count ?? 0;
        /// <summary>
        /// A null creator shows "(Automático)"; ConvertFrom never sets groupCreatedBy, so every
        /// converted group shows this fallback.
        /// </summary>
        public string groupCreatedByFormatted => groupCreatedBy ?? "(Automático)";

        /// <summary>
        /// Exposes GetHashCode as a read-only property, so a serializer that reads public
        /// properties sends it along with the group.
        /// </summary>
        public int hash => GetHashCode();

        /// <summary>
        /// Sets only the id, the delivery person's name and phone, and the items; groupCreatedAt
        /// keeps DateTime's default value and groupCreatedBy stays null. A missing delivery person
        /// name becomes "Entregador N/D", and that text then takes part in equality and in the
        /// hash.
        /// </summary>
        public static SdToDeliveryGroupViewModel ConvertFrom(SdGroupResponse response)
        {
            return new SdToDeliveryGroupViewModel()
            {
                groupId = response.groupId,
                groupDeliveryManName = response.groupDeliveryManName ?? "Entregador N/D",
                groupDeliveryManPhone = response.groupDeliveryManPhone,
                items = SdToDeliveryItemViewModel.ConvertFromList(response.items)
            };
        }

        /// <summary>
        /// Keeps the input order and converts each group independently; a null sequence throws when
        /// enumerated.
        /// </summary>
        public static List<SdToDeliveryGroupViewModel> ConvertFromList(IEnumerable<SdGroupResponse> pedidos)
        {
            var result = new List<SdToDeliveryGroupViewModel>();

            foreach (var pedido in pedidos)
            {
                result.Add(ConvertFrom(pedido));
            }

            return result;
        }

        /// <summary>
        /// items is compared with the default comparer for List, which is reference equality, so
        /// two groups built with separate but identical item lists are not equal even though their
        /// hashes match.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SdToDeliveryGroupViewModel model &&
                   groupId == model.groupId &&
                   groupCreatedAt == model.groupCreatedAt &&
                   groupCreatedBy == model.groupCreatedBy &&
                   groupDeliveryManName == model.groupDeliveryManName &&
                   groupDeliveryManPhone == model.groupDeliveryManPhone &&
                   EqualityComparer<List<SdToDeliveryItemViewModel>>.Default.Equals(items, model.items) &&
                   groupQuantityOfOrders == model.groupQuantityOfOrders &&
                   groupCreatedByFormatted == model.groupCreatedByFormatted;
        }

        /// <summary>
        /// Combines the fields by multiply-and-add from a fixed seed, relying on int overflow
        /// wrapping in the default unchecked context. Equal objects still hash alike, because
        /// Equals requires the very same items list.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -611392811;
            hashCode = hashCode * -1521134295 + groupId.GetHashCode();
            hashCode = hashCode * -1521134295 + groupCreatedAt.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(groupCreatedBy);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(groupDeliveryManName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(groupDeliveryManPhone);
            // Hashes the item contents, so identical routes give the same hash on each conversion.
            hashCode = hashCode * -1521134295 + ItemsHashCode(items);
            hashCode = hashCode * -1521134295 + groupQuantityOfOrders.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(groupCreatedByFormatted);
            return hashCode;
        }

        /// <summary>
        /// Returns 0 for a null list; otherwise it folds every stored field of each item into one
        /// value, starting at 17. Item order matters, so the same orders in another sequence give a
        /// different hash.
        /// </summary>
        private static int ItemsHashCode(List<SdToDeliveryItemViewModel> list)
        {
            if (list == null) return 0;
            int hashCode = 17;
            foreach (var item in list)
            {
                // A null item still multiplies the running value, so its position affects the
                // terms added after it.
                if (item == null) { hashCode = hashCode * -1521134295; continue; }
                hashCode = hashCode * -1521134295 + item.orderId.GetHashCode();
                hashCode = hashCode * -1521134295 + item.sequence.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(item.orderDeliveryAddress);
                hashCode = hashCode * -1521134295 + item.lat.GetHashCode();
                hashCode = hashCode * -1521134295 + item.lng.GetHashCode();
                hashCode = hashCode * -1521134295 + item.orderCreatedDateTime.GetHashCode();
                // A nullable time with no value hashes to 0, so an item gaining a dispatch or
                // delivery time changes the hash; the derived status text needs no term of its
                // own.
                hashCode = hashCode * -1521134295 + item.orderDispatchDateTime.GetHashCode();
                hashCode = hashCode * -1521134295 + item.orderDispatchLimitDateTime.GetHashCode();
                hashCode = hashCode * -1521134295 + item.orderDeliveryDateTime.GetHashCode();
                hashCode = hashCode * -1521134295 + item.orderDeliveryLimitDateTime.GetHashCode();
            }
            return hashCode;
        }
    }
}
