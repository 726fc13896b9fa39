/*
 * Builds a DELETE for one item group of a merchant, taking the token, merchant and group Id all
 * through the constructor.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class DeleteItemGroupRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid Id { get; set; }

    public DeleteItemGroupRequest(string accessToken, Guid merchantId, Guid id)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.DELETE;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
        Id = id;
    }
}
