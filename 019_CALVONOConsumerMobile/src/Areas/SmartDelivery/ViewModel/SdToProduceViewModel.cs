/*
 * Maps SdOrderToGroupResponse results to view models of orders and gives them value equality over
 * all six stored fields. GetHashCode combines the same fields, so orders that are equal hash
 * alike, and the hash property exposes that value as a read-only member next to the data.
 */
using Consumer.Resources.Mobile.SmartDelivery.ViewModel;
using CALVONO.Common.Mapas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Consumer.Services.SmartDeliveryV2.Models;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel
{
    public class SdToProduceViewModel
    {
        public int orderId { get; set; }
        public string orderCustomerName { get; set; }
        public string orderAddress { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public DateTime orderCreatedDateTime { get; set; }
        /// <summary>
        /// Recomputed on each read, so any change to a stored field changes it.
        /// </summary>
        public int hash => GetHashCode();

        /// <summary>
        /// Copies the six fields one to one.
        /// </summary>
        public static SdToProduceViewModel ConvertFrom(SdOrderToGroupResponse response)
        {
            return new SdToProduceViewModel
            {
                orderId = response.orderId,
                orderCreatedDateTime = response.orderCreatedDateTime,
                orderCustomerName = response.orderCustomerName,
                orderAddress = response.orderAddress,
                lat = response.lat,
                lng = response.lng
            };
        }

        public static List<SdToProduceViewModel> ConvertFromList(IEnumerable<SdOrderToGroupResponse> items)
        {
            var result = new List<SdToProduceViewModel>();

            // ToList materializes the sequence once before the loop; a null sequence throws, and
            // an empty one gives an empty list.
            foreach (var item in items.ToList()) result.Add(ConvertFrom(item));

            return result;
        }

        /// <summary>
        /// Strings compare by value with ==, so two null names count as equal; coordinates and
        /// creation time must match exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SdToProduceViewModel model &&
                   orderId == model.orderId &&
                   orderCustomerName == model.orderCustomerName &&
                   orderAddress == model.orderAddress &&
                   lat == model.lat &&
                   lng == model.lng &&
                   orderCreatedDateTime == model.orderCreatedDateTime;
        }

        /// <summary>
        /// Multiply-and-add over exactly the fields Equals checks, starting from a fixed seed; a
        /// null string contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -534172319;
            hashCode = hashCode * -1521134295 + orderId.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(orderCustomerName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(orderAddress);
            hashCode = hashCode * -1521134295 + lat.GetHashCode();
            hashCode = hashCode * -1521134295 + lng.GetHashCode();
            hashCode = hashCode * -1521134295 + orderCreatedDateTime.GetHashCode();
            return hashCode;
        }
    }
}
