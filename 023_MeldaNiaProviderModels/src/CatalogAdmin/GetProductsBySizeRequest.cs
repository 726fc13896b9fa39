/*
 * Builds a paged, filtered GET of a merchant's by-size products with the QueryString content type
 * and bearer authentication.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetProductsBySizeRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid? CategoryId { get; set; }
    public string Search { get; set; }
    /// <summary>
    /// Status defaults to ItemStatusFilter.All and paging to page 1 with 50 per page; CategoryId
    /// and Search start null.
    /// </summary>
    public ItemStatusFilter Status { get; set; } = ItemStatusFilter.All;
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;

    public GetProductsBySizeRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
