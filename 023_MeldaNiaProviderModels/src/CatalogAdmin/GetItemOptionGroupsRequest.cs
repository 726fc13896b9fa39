/*
 * Builds a paged GET of item option groups for a merchant, optionally narrowed by the nullable
 * ItemGroupId, with the QueryString content type.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetItemOptionGroupsRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid? ItemGroupId { get; set; }
    /// <summary>
    /// Defaults give page 1 with 50 entries per page.
    /// </summary>
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;

    public GetItemOptionGroupsRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
