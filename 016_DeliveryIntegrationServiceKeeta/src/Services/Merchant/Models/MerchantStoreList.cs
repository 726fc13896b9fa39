/*
 * Reply of the authorized-stores query, holding account and brand identifiers, AuthorizedShop
 * entries and page information. Keys missing from the JSON leave properties at their defaults, so
 * AuthorizedShops can be null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.Keeta.Services.Merchant.Models
{
    public class MerchantStoreList
    {
        [JsonPropertyName("userId")]
        public long UserId { get; set; }

        [JsonPropertyName("brandId")]
        public int BrandId { get; set; }

        [JsonPropertyName("brandName")]
        public string BrandName { get; set; }

        [JsonPropertyName("authorizedShops")]
        public List<AuthorizedShop> AuthorizedShops { get; set; }

        [JsonPropertyName("page")]
        public PageInfo Page { get; set; }
    }
}
