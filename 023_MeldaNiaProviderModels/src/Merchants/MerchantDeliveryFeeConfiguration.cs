/*
 * One delivery fee: ids, name, price and delivery minutes, plus an estimated timing block of the
 * same type the timing configuration uses.
 */
namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantDeliveryFeeConfiguration
    {
        public string Id { get; set; }
        public int ExternalId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public int DeliveryTimeMinutes { get; set; }

        public MerchantDeliveryEstimatedTimmingConfiguration EstimatedTimming { get; set; }
    }
}
