/*
 * Full body for creating a delivery. It adds order identity, pickup code, notification flags,
 * customer contact, items, payments and combined order ids to the shared delivery fields.
 */
using System;
using System.Collections.Generic;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public class NewDeliveryRequest : BaseDelivery
    {
        public Guid orderId { get; set; }
        public string orderDisplayId { get; set; }
        public string pickupCode { get; set; }
        /// <summary>
        /// The nullable flags and ids are omitted from the JSON when null, so the server sees them
        /// as absent rather than false.
        /// </summary>
        public bool? notifyReadyForPickup { get; set; }
        public bool? notifyPickup { get; set; }
        public bool? notifyConclusion { get; set; }
        public bool? confirmationCodeRequired { get; set; }
        public string customerName { get; set; }
        public string customerPhone { get; set; }
        public string customerPhoneLocalizer { get; set; }
        public DateTime? preparationStartDateTime { get; set; }
        public List<Item> items { get; set; }
        public Payments payments { get; set; }
        public List<Guid> combinedOrdersIds { get; set; }
        public Guid? sourceAppId { get; set; }
        public Guid? sourceOrderId { get; set; }
    }
}
