/*
 * Authenticated DELETE request with JSON content type. It has no body fields of its own; only the
 * bearer token is supplied.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    public class DeleteMerchantRequest : Request
    {
        public DeleteMerchantRequest(string accessToken)
        {
            Method = RequestMethod.DELETE;
            ContentType = ContentType.Json;

            AddBearerAuthentication(accessToken);
        }
    }
}
