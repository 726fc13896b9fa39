/*
 * One store entry in MerchantStoreList.AuthorizedShops, mapped by JsonPropertyName to camelCase
 * keys. A JSON id outside the long range or a non-numeric latitude makes deserialization throw,
 * and GetAuthorizedStoresAsync swallows that before its UnsuccessResponse fallback.
 */
using System;
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.Keeta.Services.Merchant.Models
{
    public class AuthorizedShop
    {
        [JsonPropertyName("id")]
        public long Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("address")]
        public string Address { get; set; }

        [JsonPropertyName("latitude")]
        public double Latitude { get; set; }

        [JsonPropertyName("longitude")]
        public double Longitude { get; set; }

        [JsonPropertyName("timeZone")]
        public string TimeZone { get; set; }
    }
}
