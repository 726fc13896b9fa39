/*
 * Builds a JSON POST request that saves a user's details and a list of providers with their
 * configuration dictionaries, authenticated by the app token alone.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class SaveUserRequest : Request
    {
        public string MerchantId { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }        
        public string UserEmail { get; set; }
        public string UserDocument { get; set; }
        public string UserPhone { get; set; }
        public string UserToken { get; set; }
        public string App { get; set; }
        public IList<UserIntegrationProvider> Providers { get; set; }

        public SaveUserRequest(string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
            
            AddAppTokenHeaderAuthentication(appToken);          
            Providers = new List<UserIntegrationProvider>();
        }

        /// <summary>
        /// Recreates the list if Providers was set to null. Each call appends, so adding the same
        /// provider name twice gives two entries. The configurations dictionary is stored as
        /// passed.
        /// </summary>
        public void AddProvider(string providerName, IDictionary<string, string> configurations)
        {
            if (Providers == null)
                Providers = new List<UserIntegrationProvider>();

            Providers.Add(new UserIntegrationProvider { Name = providerName, Configurations = configurations });
        }
    }
}
