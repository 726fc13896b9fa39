/*
 * Builds a GET for one merchant whose only parameter is the merchant, sent with the QueryString
 * content type and a bearer token.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetItemCountsRequest : Request
{
    public Guid MerchantId { get; set; }

    public GetItemCountsRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
