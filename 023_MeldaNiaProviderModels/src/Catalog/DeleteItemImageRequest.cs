/*
 * Describes a DELETE call that removes an item's image. The constructor sets JSON content, bearer
 * authentication from the access token and the idempotent flag, then records the merchant, the
 * item and the change origin. Those setters are internal, so callers outside the assembly can
 * supply them only through the constructor.
 */
using MeldaNia.Provider.Models.CatalogSync;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class DeleteItemImageRequest : Request
    {
        /// <summary>
        /// Code do merchant dono
        /// </summary>
        public string MerchantId { get; internal set; }
        public string ItemId { get; internal set; }

        /// <summary>
        /// Origem da mudança.
        /// </summary>
        public CatalogChangeOrigin Origin { get; internal set; }

        /// <summary>
        /// When the caller omits origin, it defaults to CatalogChangeOrigin.Pdv.
        /// </summary>
        public DeleteItemImageRequest(string accessToken, string merchantId, string itemId, CatalogChangeOrigin origin = CatalogChangeOrigin.Pdv)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.DELETE;
            AddBearerAuthentication(accessToken);
            IsIdempotent = true;
            MerchantId = merchantId;
            ItemId = itemId;
            Origin = origin;
        }
    }
}
