/*
 * PATCH request for a merchant category, marked idempotent and keyed by merchant and category
 * Guids.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class UpdateCategoryRequest : Request
    {
        public Guid MerchantId { get; set; }
        public Guid Id { get; set; }

        // null para ExternalId e SortIndex preservam os valores atuais.
        public string Name { get; set; }
        public int? SortIndex { get; set; }
        public int? ExternalId { get; set; }

        /// <summary>
        /// Only the keys and transport settings are fixed here. Name, SortIndex and ExternalId
        /// start null until they are assigned after construction.
        /// </summary>
        public UpdateCategoryRequest(string accessToken, Guid merchantId, Guid id)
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
