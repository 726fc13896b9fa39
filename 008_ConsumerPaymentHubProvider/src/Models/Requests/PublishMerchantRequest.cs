/*
 * Builds a JSON POST request that publishes a merchant, its contact and a list of providers,
 * authenticated by the app token alone. Each provider carries a dictionary of named configuration
 * values.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class PublishMerchantRequest : Request
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Document { get; set; }
        public MerchantContact Contact { get; set; }
        /// <summary>
        /// Starts as an empty list, so providers can be added without the caller creating one.
        /// </summary>
        public IList<MerchantProvider> Providers { get; set; } = new List<MerchantProvider>();

        public class MerchantContact
        {
            public string Name { get; set; }
            public string Document { get; set; }
            public string Email { get; set; }
            public string PhoneCountryCode { get; set; }
            public string Phone { get; set; }
        }

        public class MerchantProvider
        {
            public string Name { get; set; }
            public Dictionary<string, string> Configurations { get; set; } = new Dictionary<string, string>();
        }

        public PublishMerchantRequest(string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddAppTokenHeaderAuthentication(appToken);
        }

        /// <summary>
        /// Recreates the list if a caller set Providers to null. The given dictionary is stored as
        /// is, so a null argument replaces the empty default, and later changes to the caller's
        /// dictionary show up here.
        /// </summary>
        public void AddProvider(string providerName, Dictionary<string, string> configurations)
        {
            if (Providers == null)
                Providers = new List<MerchantProvider>();

            Providers.Add(new MerchantProvider
            {
                Name = providerName,
                Configurations = configurations
            });
        }
    }
}
