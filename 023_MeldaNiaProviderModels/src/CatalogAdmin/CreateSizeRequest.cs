/*
 * Builds a JSON POST that creates a size belonging to a size type for one merchant, with bearer
 * authentication from the token.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class CreateSizeRequest : Request
{
    public Guid? Id { get; set; }
    public Guid MerchantId { get; set; }
    public string Name { get; set; }
    public string Acronym { get; set; }
    /// <summary>
    /// SizeTypeId is a non-nullable Guid and is not set by the constructor, so it stays Guid.Empty
    /// unless assigned.
    /// </summary>
    public Guid SizeTypeId { get; set; }
    public int? MaxQtyParts { get; set; }
    public int? ExternalId { get; set; }

    public CreateSizeRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.POST;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
