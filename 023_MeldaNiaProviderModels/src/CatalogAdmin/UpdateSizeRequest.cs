/*
 * PATCH request that edits a size, marked idempotent. Its name, acronym, size type, part limit and
 * external id are optional changes.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class UpdateSizeRequest : Request
    {
        public Guid MerchantId { get; set; }
        public Guid Id { get; set; }

        // null mantém o valor atual.
        public string Name { get; set; }
        public string Acronym { get; set; }
        public Guid? SizeTypeId { get; set; }
        /// <summary>
        /// MaxQtyParts is nullable here and in SizeAdminResponse, but under the rule above, null
        /// keeps the current value rather than clearing it.
        /// </summary>
        public int? MaxQtyParts { get; set; }
        public int? ExternalId { get; set; }

        public UpdateSizeRequest(string accessToken, Guid merchantId, Guid id)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.PATCH;
            AddBearerAuthentication(accessToken);
            MerchantId = merchantId;
            Id = id;
            IsIdempotent = true;
        }
    }
}
