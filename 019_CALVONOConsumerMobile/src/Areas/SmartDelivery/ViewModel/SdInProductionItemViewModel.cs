/*
 * Maps each SdGroupItemResponse to a flat view model of one order inside a production group. It
 * precomputes display strings for the creation, preparation and preparation-limit times, and
 * ConvertFromList supplies the items list of SdInProductionGroupViewModel.ConvertFrom.
 */
using Consumer.Services.SmartDeliveryV2.Models;
using System;
using System.Collections.Generic;

namespace CALVONO.Consumer.Mobile.Areas.SmartDelivery.ViewModel
{
    public class SdInProductionItemViewModel
    {
        public string orderOrigin { get; set; }
        public int orderId { get; set; }
        public int? sequence { get; set; }
        public string orderCustomerName { get; set; }
        public DateTime orderCreatedDateTime { get; set; }
        /// <summary>
        /// Gives day/month and 24-hour time without the year; no format provider is passed, so '/'
        /// and ':' become the current culture's separators.
        /// </summary>
        public string orderCreatedDateTimeFormatted => this.orderCreatedDateTime.ToString("dd/MM HH:mm");
        public DateTime? orderPreparationDateTime { get; set; }
        public DateTime? orderPreparationLimitDateTime { get; set; }
        /// <summary>
        /// An unset preparation time gives an empty string rather than null, so output code needs
        /// no null check; the limit below works the same way.
        /// </summary>
        public string orderPreparationDateTimeFormatted => orderPreparationDateTime?.ToString("dd/MM HH:mm") ?? "";
        public string orderPreparationDateTimeLimitFormatted => orderPreparationLimitDateTime?.ToString("dd/MM HH:mm") ?? "";


        /// <summary>
        /// Copies seven fields one to one; the formatted values are not stored but computed on each
        /// read.
        /// </summary>
        public static SdInProductionItemViewModel ConvertFrom(SdGroupItemResponse itemGroup)
        {
            return new SdInProductionItemViewModel
            {
                orderId = itemGroup.orderId,
                sequence = itemGroup.sequence,
                orderCreatedDateTime = itemGroup.orderCreatedDateTime,
                orderCustomerName = itemGroup.orderCustomerName,
                orderOrigin = itemGroup.orderOrigin,
                orderPreparationDateTime = itemGroup.orderPreparationDateTime,
                orderPreparationLimitDateTime = itemGroup.orderPreparationLimitDateTime
            };
        }

        /// <summary>
        /// Empty input gives an empty list, null input throws when enumerated, and the output keeps
        /// the input order.
        /// </summary>
        public static List<SdInProductionItemViewModel> ConvertFromList(IEnumerable<SdGroupItemResponse> groupItems)
        {
            var result = new List<SdInProductionItemViewModel>();

            foreach (var groupItem in groupItems) result.Add(ConvertFrom(groupItem));

            return result;
        }
    }
}
