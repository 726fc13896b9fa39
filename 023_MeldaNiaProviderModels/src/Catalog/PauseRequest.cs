/*
 * Builds an authenticated JSON POST that carries a single Id. Every setting is fixed in the
 * constructor.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class PauseRequest : Request
    {
        public string Id { get; set; }

        public PauseRequest(string accessToken, string id)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);

            Id = id;
        }
    }
}
