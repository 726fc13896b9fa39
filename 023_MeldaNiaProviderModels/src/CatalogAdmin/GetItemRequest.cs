/*
 * Builds a GET of one item by merchant and Id, using a JSON content type and the bearer token.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetItemRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid Id { get; set; }

    public GetItemRequest(string accessToken, Guid merchantId, Guid id)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
        Id = id;
    }
}
