/*
 * Builds a paged GET of a merchant's items, optionally narrowed by the nullable CategoryId, with
 * the QueryString content type.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetItemsRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid? CategoryId { get; set; }
    /// <summary>
    /// An unchanged request asks for page 1 with 50 items per page.
    /// </summary>
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;

    public GetItemsRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
