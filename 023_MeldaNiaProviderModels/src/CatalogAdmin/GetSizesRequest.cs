/*
 * Builds a paged GET of a merchant's sizes, optionally narrowed by the nullable SizeTypeId, with
 * the QueryString content type.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetSizesRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid? SizeTypeId { get; set; }
    /// <summary>
    /// An unchanged request asks for page 1 with 50 sizes per page.
    /// </summary>
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;

    public GetSizesRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
