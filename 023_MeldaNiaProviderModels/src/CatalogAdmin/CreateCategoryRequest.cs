/*
 * Builds a JSON POST that creates a category for one merchant, attaching the access token as
 * bearer authentication when constructed.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class CreateCategoryRequest : Request
{
    public Guid? Id { get; set; }
    public Guid MerchantId { get; set; }
    public string Name { get; set; }
    public int SortIndex { get; set; }
    public int? ExternalId { get; set; }

    /// <summary>
    /// Only MerchantId is set here, so Name, SortIndex and the optional identifiers must be
    /// assigned after construction.
    /// </summary>
    public CreateCategoryRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.POST;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
