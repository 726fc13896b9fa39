/*
 * Response with the merchant's catalog Id, an optional database Id, an optional sync start time
 * and a registration flag derived from Id.
 */
using Consumer.Providers.Application.Models;
using System;
using System.Text.Json.Serialization;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class CatalogMerchantResponse : Response
    {
        public Guid Id { get; set; }
        public Guid? DataBaseId { get; set; }
        public DateTime? SyncStartedAt { get; set; }

        /// <summary>
        /// This is computed and never serialized. An absent or empty Id deserializes as Guid.Empty
        /// and so reads as not registered.
        /// </summary>
        [JsonIgnore]
        public bool IsRegistered => Id != Guid.Empty;
    }
}
