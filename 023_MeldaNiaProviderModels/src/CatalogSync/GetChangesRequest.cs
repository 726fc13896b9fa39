/*
 * Builds an authenticated form-encoded GET that asks for catalog changes after a given sequence
 * number, bounded by a limit.
 */
using MeldaNia.Provider.Models.Catalog;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class GetChangesRequest : Request
    {
        public long After { get; set; }

        public int Limit { get; set; }

        public GetChangesRequest(string accessToken, long after, int limit)
        {
            this.ContentType = ContentType.FormUrlEncoded;
            this.Method = RequestMethod.GET;
            this.AddBearerAuthentication(accessToken);

            // Both values come straight from the constructor arguments, with no range check here.
            this.After = after;
            this.Limit = limit;
        }
    }
}
