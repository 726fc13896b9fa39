using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

/// <summary>
/// Reads one category by id, scoped to the merchant.
/// </summary>
public class GetCategoryRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid Id { get; set; }

    /// <summary>
    /// Unlike the list calls, this uses a JSON content type, not ContentType.QueryString.
    /// </summary>
    public GetCategoryRequest(string accessToken, Guid merchantId, Guid id)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
        Id = id;
    }
}
