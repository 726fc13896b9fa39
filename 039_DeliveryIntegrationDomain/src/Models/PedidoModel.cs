/*
 * Defines the single order format that the Consumer receives from every platform. The Origin field
 * tells which provider the order came from. Dates are DateTime values instead of the ISO text used
 * in OrderDetail, and coordinates are decimal instead of double. Items form a tree through
 * SubItens, and each item, customer and payment method may carry a LocalId linking it to a local
 * record, or null when none was matched. Several class names repeat those in the OpenDelivery
 * namespace. Here they resolve to the types in Models, which is why Method names
 * OpenDelivery.PaymentTransaction in full.
 */
using DeliveryIntegration.Domain.Enumerators;
using System;
using System.Collections.Generic;

namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Pedido recebido de uma plataforma, já no formato que o Consumer grava (e guarda como JSON
    /// processado do pedido integrado).
    /// </summary>
    public class PedidoModel
    {
        /// <summary>Provider de origem (valor de OrderOriginProvider).</summary>
        public int Origin { get; set; }
        /// <summary>
        /// The platform's own order id; DisplayId is the shorter code shown to people.
        /// </summary>
        public string ExternalId { get; set; }
        public string DisplayId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime ImportedAt { get; set; }
        public DateTime? PreparationStartDateTime { get; set; }
        public string ExtraInfo { get; set; }
        public string CustomerObservations { get; set; }
        public OrderType OrderType { get; set; }
        public Delivery DeliveryDetails { get; set; }
        public Takeout Takeout { get; set; }
        public Indoor Indoor { get; set; }
        /// <summary>
        /// Holds only a nullable time, alongside the more detailed Indoor section.
        /// </summary>
        public DineIn DineIn { get; set; }
        /// <summary>
        /// Null when the order carries no schedule.
        /// </summary>
        public Schedule Schedule { get; set; }
        public Merchant Merchant { get; set; }
        public Customer Customer { get; set; }
        public OrderPayments Payments { get; set; }
        public List<Item> Items { get; set; }
        public List<Benefit> Benefits { get; set; }
        public Total Total { get; set; }
    }

    public class Delivery
    {
        public string Mode { get; set; }
        public string Description { get; set; }
        public string PickupCode { get; set; }
        public string DeliveredBy { get; set; }
        public DateTime? DeliveryDateTime { get; set; }
        public string Observations { get; set; }
        public DeliveryAddress DeliveryAddress { get; set; }
    }

    public class DeliveryAddress
    {
        public bool CustomerAddressAlreadyExists { get; set; }
        /// <summary>
        /// Independent of CustomerAddressAlreadyExists; nothing here keeps the flag and the id in
        /// agreement.
        /// </summary>
        public int? CustomerAddressId { get; set; }
        public string StreetName { get; set; }
        public string StreetNumber { get; set; }
        public string Complement { get; set; }
        public string Neighborhood { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public string Reference { get; set; }
        public Coordinates Coordinates { get; set; }
    }

    public class Coordinates
    {
        /// <summary>
        /// Decimal, so values coming from the double-based OpenDelivery.Coordinate need a
        /// conversion.
        /// </summary>
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }

    public class Takeout
    {
        public string Mode { get; set; }
        public DateTime? TakeoutDateTime { get; set; }
        public string Observations { get; set; }
    }

    public class Indoor
    {
        public string Mode { get; set; }
        public string Table { get; set; }
        public DateTime? DeliveryDateTime { get; set; }
        public string Observations { get; set; }
    }

    public class DineIn
    {
        public DateTime? DeliveryDateTime { get; set; }
    }

    public class Schedule
    {
        public DateTime DeliveryDateTimeStart { get; set; }
    }

    public class Merchant
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class Customer
    {
        public string ExternalId { get; set; }
        /// <summary>
        /// Null until the customer is matched to a local record.
        /// </summary>
        public int? LocalId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// A plain string here, whereas OpenDelivery.Customer.Phone is a nested object.
        /// </summary>
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Localizer { get; set; }
        public string DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public int? OrdersCountOnMerchant { get; set; }
        public string Segmentation { get; set; }
    }

    public class OrderPayments
    {
        public decimal Prepaid { get; set; }
        public decimal Pending { get; set; }
        public List<Method> Methods { get; set; }
    }

    public class Method
    {
        /// <summary>Código da forma de pagamento local que corresponde a este método.</summary>
        public int? LocalId { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public bool Prepaid { get; set; }
        public string Currency { get; set; }
        public decimal Value { get; set; }
        /// <summary>
        /// Each of Cash, Card and Transaction is optional and is null when it does not apply to the
        /// method.
        /// </summary>
        public Cash Cash { get; set; }
        public Card Card { get; set; }
        /// <summary>
        /// Reuses the Open Delivery transaction type, so authorization details pass through without
        /// remapping.
        /// </summary>
        public OpenDelivery.PaymentTransaction Transaction { get; set; }
    }

    public class Cash
    {
        public decimal? ChangeFor { get; set; }
    }

    public class Card
    {
        public string Brand { get; set; }
    }

    /// <summary>
    /// Um item (ou sub-item) do pedido, com o produto local que lhe corresponde em LocalId (nulo
    /// quando não foi encontrado).
    /// </summary>
    public class Item
    {
        public int? LocalId { get; set; }
        public string ExternalId { get; set; }
        public ItemTypeForConsumer ItemTypeForConsumer { get; set; }
        /// <summary>
        /// Free text from the platform, next to the typed ItemTypeForConsumer used locally.
        /// </summary>
        public string ItemTypeForIfood { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal SubItensPrice { get; set; }
        public decimal Addition { get; set; }
        /// <summary>
        /// No relation between UnitPrice, ItemPrice, SubItensPrice, Addition and TotalPrice is
        /// enforced here; the mapper must keep them consistent.
        /// </summary>
        public decimal TotalPrice { get; set; }
        public string Observations { get; set; }
        /// <summary>
        /// Starts as an empty list, so sub-items can be added or iterated on a new Item without a
        /// null check. Sub-items are Items too, so the tree can nest to any depth.
        /// </summary>
        public List<Item> SubItens { get; set; } = new List<Item>();
    }

    public class Benefit
    {
        public decimal Value { get; set; }
        public string Target { get; set; }
        public string TargetId { get; set; }
        /// <summary>
        /// Resolves to the SponsorshipValue in Models, which has a decimal Value, not the
        /// OpenDelivery one with a PriceCurrency Amount.
        /// </summary>
        public List<SponsorshipValue> SponsorshipValues { get; set; }
    }

    public class SponsorshipValue
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
    }

    public class Total
    {
        public decimal SubTotal { get; set; }
        /// <summary>
        /// Nullable, unlike SubTotal and Benefits, so a fee the platform did not report stays
        /// distinct from zero.
        /// </summary>
        public decimal? DeliveryFee { get; set; }
        /// <summary>
        /// The summed value of the discounts, whereas PedidoModel.Benefits holds them one by one.
        /// </summary>
        public decimal Benefits { get; set; }
        public decimal? AdditionalFees { get; set; }
        public decimal OrderAmount { get; set; }
    }
}
