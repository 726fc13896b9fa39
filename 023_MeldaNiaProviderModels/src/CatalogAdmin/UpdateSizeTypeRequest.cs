/*
 * PATCH request that renames a size type or changes its external id, marked idempotent and keyed
 * by merchant and size type Guids.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class UpdateSizeTypeRequest : Request
    {
        public Guid MerchantId { get; set; }
        public Guid Id { get; set; }

        // null para Name e ExternalId preservam os valores atuais.
        public string Name { get; set; }
        public int? ExternalId { get; set; }

        /// <summary>
        /// Only the keys and transport settings are set here; Name and ExternalId start null until
        /// they are assigned.
        /// </summary>
        public UpdateSizeTypeRequest(string accessToken, Guid merchantId, Guid id)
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
