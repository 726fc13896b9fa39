/*
 * Fields shared by the simulation and new-delivery request bodies: merchant, pickup and delivery
 * addresses, vehicle, time limits, prices, weight and package data.
 */
namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public class BaseDelivery
    {
        public Merchant merchant { get; set; }
        public Address pickupAddress { get; set; }
        public bool returnToMerchant { get; set; }
        public bool canCombine { get; set; }
        public Address deliveryAddress { get; set; }
        public VehicleRequest vehicle { get; set; }
        public LimitTimes limitTimes { get; set; }
        public Price totalOrderPrice { get; set; }
        public Price orderDeliveryFee { get; set; }
        /// <summary>
        /// Non-nullable, so a zero weight is still sent; the nullable fields below are omitted when
        /// left null.
        /// </summary>
        public int totalWeight { get; set; }
        public double? packageVolume { get; set; }
        public int? packageQuantity { get; set; }
        public string specialInstructions { get; set; }
        public double? additionalPricePercentual { get; set; }
    }
}
