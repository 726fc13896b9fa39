/*
 * Generic DELETE request that carries only an Id and a bearer token. Unlike the item-image delete
 * and the PATCH updates in this document, it does not set IsIdempotent.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class DeleteRequest : Request
    {
        public string Id { get; set; }

        public DeleteRequest(string accessToken, string id)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.DELETE;
            AddBearerAuthentication(accessToken);

            this.Id = id;
        }
    }
}
