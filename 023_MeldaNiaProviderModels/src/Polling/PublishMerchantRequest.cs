/*
 * Posts a merchant's id, name and document as JSON with a bearer token. The constructor takes only
 * the token, so the three fields are filled after construction.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    public class PublishMerchantRequest : Request
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Document { get; set; }

        public PublishMerchantRequest(string accessToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);
        }
    }
}
