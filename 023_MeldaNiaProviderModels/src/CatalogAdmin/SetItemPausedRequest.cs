/*
 * POST request that sets an item's paused flag for a merchant. Its ids are Guids rather than the
 * strings used by the Catalog requests, and the flag is always an explicit true or false.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class SetItemPausedRequest : Request
    {
        public Guid MerchantId { get; set; }
        public Guid Id { get; set; }
        public bool Paused { get; set; }

        public SetItemPausedRequest(string accessToken, Guid merchantId, Guid id, bool paused)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
            AddBearerAuthentication(accessToken);
            MerchantId = merchantId;
            Id = id;
            Paused = paused;
        }
    }
}
