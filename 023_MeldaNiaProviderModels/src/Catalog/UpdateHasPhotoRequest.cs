/*
 * Builds an authenticated JSON PUT naming a merchant and a set of item ids, plus a Deactivate
 * flag. The constructor stores all three values exactly as passed.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Catalog
{
    public class UpdateHasPhotoRequest : Request
    {
        public string MerchantId { get; set; }
        public IEnumerable<string> ItemIds { get; set; }
        public bool Deactivate { get; set; }

        public UpdateHasPhotoRequest(string accessToken, string merchantId, IEnumerable<string> itemIds, bool deactivate)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.PUT;

            AddBearerAuthentication(accessToken);

            MerchantId = merchantId;
            ItemIds = itemIds;
            Deactivate = deactivate;
        }
    }
}
