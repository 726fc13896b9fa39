/*
 * Builds a JSON POST that creates a size type for one merchant, setting the content type, method
 * and bearer token in the constructor.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class CreateSizeTypeRequest : Request
{
    public Guid? Id { get; set; }
    public Guid MerchantId { get; set; }
    public string Name { get; set; }
    public int? ExternalId { get; set; }

    public CreateSizeTypeRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.POST;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
