/*
 * Builds a GET of the links of one complement, keyed by ComplementId rather than Id, using a JSON
 * content type.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class GetComplementLinksRequest : Request
{
    public Guid MerchantId { get; set; }
    public Guid ComplementId { get; set; }

    public GetComplementLinksRequest(string accessToken, Guid merchantId, Guid complementId)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.GET;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
        ComplementId = complementId;
    }
}
