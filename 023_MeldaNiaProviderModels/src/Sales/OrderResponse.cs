/*
 * Full order view: ids, an optional ReferenceId, order and payment status, delivery type, customer
 * and delivery address objects, notes, a decimal Total and CreatedAt. Because ReferenceId is a
 * nullable int, an order without one reads null, not 0.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.Sales
{
    public class OrderResponse : Response
    {
        public string Id { get; set; }
        public string MerchantId { get; set; }
        public int? ReferenceId { get; set; }
        public OrderStatus Status { get; set; }
        public OrderPaymentStatus PaymentStatus { get; set; }
        public DeliveryType DeliveryType { get; set; }
        public Customer Customer { get; set; }
        public DeliveryAddress DeliveryAddress { get; set; }
        public string Notes { get; set; }
        public decimal Total { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
