/*
 * Models an order in the Open Delivery standard. The header carries ids, timing and event fields,
 * and the body nests the merchant, items with one level of options, extra fees, discounts, totals,
 * payments, the customer and the Delivery, Takeout and Indoor sections. Most money is a
 * PriceCurrency, a decimal value with a currency that defaults to BRL. Payment totals and method
 * values are plain decimals, and each method carries its own currency string. Several class names
 * (Delivery, Takeout, Indoor, Merchant, Customer, SponsorshipValue) repeat the ones in
 * PedidoModel.cs. They are distinct types in the OpenDelivery namespace, so code that uses both
 * sets must qualify them.
 */
using System.Collections.Generic;

namespace DeliveryIntegration.Domain.Models.OpenDelivery
{
    /// <summary>
    /// Pedido no formato do padrão Open Delivery (order details). Datas vão como texto ISO 8601 em
    /// UTC; os nomes seguem o JSON do padrão (lido sem diferenciar maiúsculas).
    /// </summary>
    public class OrderDetail
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string DisplayId { get; set; }
        public string SourceAppId { get; set; }
        public string SalesChannel { get; set; }
        public string VirtualBrand { get; set; }
        /// <summary>
        /// All date fields in this file are strings, so an invalid timestamp is only detected by
        /// whatever later parses it.
        /// </summary>
        public string CreatedAt { get; set; }
        public string LastEvent { get; set; }
        public string OrderTiming { get; set; }
        public string PreparationStartDateTime { get; set; }
        public string ExtraInfo { get; set; }
        public bool SendPreparing { get; set; }
        public bool SendDelivered { get; set; }
        public bool SendPickedUp { get; set; }
        public bool SendTracking { get; set; }
        public Merchant Merchant { get; set; }
        public List<OrderItem> Items { get; set; }
        public List<Fee> OtherFees { get; set; }
        public List<Discount> Discounts { get; set; }
        public OrderTotal Total { get; set; }
        /// <summary>
        /// A single Payment object despite the plural name: it holds the prepaid and pending totals
        /// and the list of methods.
        /// </summary>
        public Payment Payments { get; set; }
        public Customer Customer { get; set; }
        public Delivery Delivery { get; set; }
        public Takeout Takeout { get; set; }
        public Indoor Indoor { get; set; }
    }

    public class Merchant
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Valor com moeda; a moeda padrão é o real.</summary>
    public class PriceCurrency
    {
        public decimal Value { get; set; }
        /// <summary>
        /// Both constructors leave this at BRL unless the caller overwrites it afterwards.
        /// </summary>
        public string Currency { get; set; } = Currencies.BrasilianReal;

        public PriceCurrency()
        {
        }

        /// <summary>
        /// Shortcut for an amount in reais. For example, new PriceCurrency(12.5m) gives Value 12.5
        /// and Currency "BRL".
        /// </summary>
        public PriceCurrency(decimal value)
        {
            Value = value;
        }
    }

    public class OrderItem
    {
        public string Id { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        public string ExternalCode { get; set; }
        public string Unit { get; set; }
        public string Ean { get; set; }
        /// <summary>
        /// Decimal, so fractional quantities such as 0.35 can be represented.
        /// </summary>
        public decimal Quantity { get; set; }
        public string SpecialInstructions { get; set; }
        public PriceCurrency UnitPrice { get; set; }
        public PriceCurrency OriginalPrice { get; set; }
        public bool ScalePriceApplied { get; set; }
        /// <summary>
        /// Nothing here ties UnitPrice, OptionsPrice, SubtotalPrice and TotalPrice together;
        /// whoever fills the item must keep them consistent.
        /// </summary>
        public PriceCurrency OptionsPrice { get; set; }
        public PriceCurrency SubtotalPrice { get; set; }
        public PriceCurrency TotalPrice { get; set; }
        /// <summary>
        /// Options are one level deep: OrderItemOption has no Options list of its own.
        /// </summary>
        public List<OrderItemOption> Options { get; set; }
    }

    public class OrderItemOption
    {
        public string Id { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        public string ExternalCode { get; set; }
        public string Unit { get; set; }
        public string Ean { get; set; }
        public decimal Quantity { get; set; }
        public string SpecialInstructions { get; set; }
        public PriceCurrency UnitPrice { get; set; }
        public PriceCurrency OriginalPrice { get; set; }
        public PriceCurrency SubtotalPrice { get; set; }
        public PriceCurrency TotalPrice { get; set; }
    }

    public class Fee
    {
        public string Name { get; set; }
        /// <summary>
        /// Takes FeeTypes values; ReceivedBy takes FeeReceivedByTypes values.
        /// </summary>
        public string Type { get; set; }
        public string ReceivedBy { get; set; }
        public PriceCurrency Price { get; set; }
    }

    public class Discount
    {
        public string Target { get; set; }
        public PriceCurrency Amount { get; set; }
        /// <summary>
        /// Splits the discount among named sponsors, each with its own amount.
        /// </summary>
        public List<SponsorshipValue> SponsorshipValues { get; set; }
    }

    public class SponsorshipValue
    {
        public string Name { get; set; }
        public PriceCurrency Amount { get; set; }
    }

    public class OrderTotal
    {
        public PriceCurrency ItemsPrice { get; set; }
        public PriceCurrency OtherFees { get; set; }
        public PriceCurrency Discount { get; set; }
        public PriceCurrency OrderAmount { get; set; }
    }

    public class Payment
    {
        /// <summary>
        /// Plain decimals with no currency attached, unlike the PriceCurrency amounts elsewhere in
        /// the order.
        /// </summary>
        public decimal Prepaid { get; set; }
        public decimal Pending { get; set; }
        public List<PaymentMethod> Methods { get; set; }
    }

    public class PaymentMethod
    {
        public decimal Value { get; set; }
        /// <summary>
        /// Free text with no default, unlike PriceCurrency.Currency.
        /// </summary>
        public string Currency { get; set; }
        public string Type { get; set; }
        public string Method { get; set; }
        public string MethodInfo { get; set; }
        public string Brand { get; set; }
        /// <summary>
        /// Nullable, so an absent value stays distinct from zero.
        /// </summary>
        public decimal? ChangeFor { get; set; }
        public PaymentTransaction Transaction { get; set; }
    }

    public class PaymentTransaction
    {
        public string AuthorizationCode { get; set; }
        public string AcquirerDocument { get; set; }
    }

    public class Customer
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// A nested object here, whereas PedidoModel's Customer.Phone is a plain string.
        /// </summary>
        public PhoneInfo Phone { get; set; }
    }

    public class PhoneInfo
    {
        public string Number { get; set; }
    }

    public class Delivery
    {
        public string DeliveredBy { get; set; }
        public string EstimatedDeliveryDateTime { get; set; }
        public string DeliveryDateTime { get; set; }
        public Address DeliveryAddress { get; set; }
    }

    public class Address
    {
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Reference { get; set; }
        public string FormattedAddress { get; set; }
        public string PostalCode { get; set; }
        public Coordinate Coordinates { get; set; }
    }

    public class Coordinate
    {
        /// <summary>
        /// Double here, whereas PedidoModel's Coordinates use decimal, so mapping between them
        /// needs a numeric conversion.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Takeout
    {
        /// <summary>
        /// Takes TakeoutModes values.
        /// </summary>
        public string Mode { get; set; }
        public string TakeoutDateTime { get; set; }
    }

    public class Indoor
    {
        /// <summary>
        /// Takes IndoorModes values.
        /// </summary>
        public string Mode { get; set; }
        public string IndoorDateTime { get; set; }
        public string Place { get; set; }
        public string Tab { get; set; }
    }
}
