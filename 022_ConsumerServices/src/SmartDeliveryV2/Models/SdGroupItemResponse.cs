/*
 * Carries one order inside a delivery group: its position, customer, origin, status, address with
 * coordinates, and the actual and limit times for preparation, dispatch and delivery. Only the
 * creation time is non-nullable; sequence and every other time may be null.
 */
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;

namespace Consumer.Services.SmartDeliveryV2.Models
{
    public class SdGroupItemResponse
    {
        public int orderId { get; set; }
        public int? sequence { get; set; }
        public string orderCustomerName { get; set; }
        public string orderOrigin { get; set; }
        public string orderStatus { get; set; }
        public string orderDeliveryAddress { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public DateTime orderCreatedDateTime { get; set; }
        public DateTime? orderPreparationDateTime { get; set; }
        public DateTime? orderPreparationLimitDateTime { get; set; }
        public DateTime? orderDispatchDateTime { get; set; }
        public DateTime? orderDispatchLimitDateTime { get; set; }
        public DateTime? orderDeliveryDateTime { get; set; }
        public DateTime? orderDeliveryLimitDateTime { get; set; }
    }
}
