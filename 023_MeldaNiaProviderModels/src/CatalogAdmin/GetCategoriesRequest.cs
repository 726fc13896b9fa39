/*
 * Builds a paged GET of a merchant's categories with the QueryString content type; an unchanged
 * request asks for page 1 with 50 entries.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetCategoriesRequest : Request
{
    public Guid MerchantId { get; set; }
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;

    public GetCategoriesRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
