/*
 * Builds a GET of one item option group by merchant and Id, using a JSON content type with bearer
 * authentication.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetItemOptionGroupRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid Id { get; set; }

    public GetItemOptionGroupRequest(string accessToken, Guid merchantId, Guid id)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
        Id = id;
    }
}
