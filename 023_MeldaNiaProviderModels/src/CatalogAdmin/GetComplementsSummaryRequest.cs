/*
 * Builds a GET with the same CategoryId, Search and Status filters as the complements list, but
 * without Page or PageSize.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetComplementsSummaryRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid? CategoryId { get; set; }
    public string Search { get; set; }
    /// <summary>
    /// Status starts as ItemStatusFilter.All, while CategoryId and Search start null.
    /// </summary>
    public ItemStatusFilter Status { get; set; } = ItemStatusFilter.All;

    public GetComplementsSummaryRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
