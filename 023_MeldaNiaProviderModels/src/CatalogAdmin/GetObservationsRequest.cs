/*
 * Builds an unpaged GET of a merchant's observations, with optional Search text and CategoryId,
 * using the QueryString content type.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetObservationsRequest : Request
{
    public Guid MerchantId { get; set; }
    public string Search { get; set; }
    public Guid? CategoryId { get; set; }

    public GetObservationsRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.QueryString;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
