/*
 * Builds an authenticated JSON GET whose only input is the bearer token.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class GetSyncStateRequest : Request
    {
        public GetSyncStateRequest(string accessToken)
        {
            this.ContentType = ContentType.Json;
            this.Method = RequestMethod.GET;
            this.AddBearerAuthentication(accessToken);
        }
    }
}
