/*
 * Builds a paged, filtered GET of a merchant's complements with the QueryString content type and
 * bearer authentication.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetComplementsRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid? CategoryId { get; set; }
    public string Search { get; set; }
    /// <summary>
    /// Defaults are Status All, page 1 and 50 per page; CategoryId and Search start null.
    /// </summary>
    public ItemStatusFilter Status { get; set; } = ItemStatusFilter.All;
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;

    public GetComplementsRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
