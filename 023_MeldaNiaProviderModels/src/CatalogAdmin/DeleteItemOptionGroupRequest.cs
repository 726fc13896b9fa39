/*
 * Builds a DELETE for one item option group of a merchant, taking the token, merchant and option
 * Id through the constructor.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class DeleteItemOptionGroupRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid Id { get; set; }

    public DeleteItemOptionGroupRequest(string accessToken, Guid merchantId, Guid id)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.DELETE;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
        Id = id;
    }
}
