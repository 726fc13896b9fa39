/*
 * Builds a paged GET of item groups for a merchant, optionally narrowed by the nullable ItemId,
 * with the QueryString content type.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetItemGroupsRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid? ItemId { get; set; }
    /// <summary>
    /// An unchanged request asks for page 1 with 50 groups per page.
    /// </summary>
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;

    public GetItemGroupsRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
