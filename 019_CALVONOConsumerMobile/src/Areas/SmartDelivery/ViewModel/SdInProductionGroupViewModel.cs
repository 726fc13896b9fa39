/*
 * Turns SdGroupResponse service results into view models for groups in production. Each group's
 * items go through SdInProductionItemViewModel.ConvertFromList, and the class adds derived display
 * values for the order count and the creator text.
 */
using Consumer.Services.SmartDeliveryV2.Models;
using System.Collections.Generic;
using System;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel
{
    public class SdInProductionGroupViewModel
    {
        public int groupId { get; set; }
        public System.DateTime groupCreatedAt { get; set; }
        public string groupCreatedBy { get; set; }
        public string groupDeliveryManName { get; set; }
        public string groupDeliveryManPhone { get; set; }
        public List<SdInProductionItemViewModel> items { get; set; }
        /// <summary>
        /// Counts the items list and falls back to 0 when it is null, so a group built without
        /// items still yields a count.
        /// </summary>
        public int groupQuantityOfOrders => items?.Count ?? 0;

        /// <summary>
        /// A null creator gives the fixed text "pelo sistema"; any other value, including an empty
        /// string, is prefixed with "por ".
        /// </summary>
        public string groupCreatedByFormatted => groupCreatedBy != null ? "por " + groupCreatedBy : "pelo sistema";

        /// <summary>
        /// Copies the fields one to one; response and its items must be non-null, because the item
        /// conversion enumerates them directly.
        /// </summary>
        public static SdInProductionGroupViewModel ConvertFrom(SdGroupResponse response)
        {
            return new SdInProductionGroupViewModel
            {
                groupId = response.groupId,
                groupCreatedAt = response.groupCreatedAt,
                groupCreatedBy = response.groupCreatedBy,
                groupDeliveryManName = response.groupDeliveryManName,
                groupDeliveryManPhone = response.groupDeliveryManPhone,
                items = SdInProductionItemViewModel.ConvertFromList(response.items)
            };
        }

        /// <summary>
        /// Keeps input order and returns an empty list for an empty sequence; a null sequence
        /// throws when enumerated.
        /// </summary>
        public static List<SdInProductionGroupViewModel> ConvertFromList(IEnumerable<SdGroupResponse> items)
        {
            var result = new List<SdInProductionGroupViewModel>();

            foreach (var item in items)
            {
                result.Add(ConvertFrom(item));
            }

            return result;
        }
    }
}
