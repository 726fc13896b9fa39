/*
 * Builds a JSON POST request that publishes a merchant's ids, name, URL and promotion flag.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Benefits
{
    public class PublishMerchantRequest : Request
    {
        /// <summary>
        /// Chains to the parameterless constructor first, so the content type and method are set
        /// before the token is passed to AddBearerAuthentication.
        /// </summary>
        public PublishMerchantRequest(string accessToken) : this()
        {
            this.AddBearerAuthentication(accessToken);
        }

        /// <summary>
        /// This form leaves authentication to the caller.
        /// </summary>
        public PublishMerchantRequest()
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
        }

        public string SubscriptionCustomerId { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public bool ShowPromotions { get; set; }
    }
}
