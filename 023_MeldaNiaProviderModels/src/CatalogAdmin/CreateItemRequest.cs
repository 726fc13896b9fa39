/*
 * Builds a JSON POST that creates a catalog item for one merchant, attaching the access token as
 * bearer authentication in the constructor.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class CreateItemRequest : Request
{
    public Guid? Id { get; set; }
    public Guid MerchantId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public Guid CategoryId { get; set; }
    /// <summary>
    /// The product can be referenced by an external number, a Guid, or both, and each of these is
    /// nullable.
    /// </summary>
    public int? ProductExternalId { get; set; }
    public Guid? ProductId { get; set; }
    public int? ProductDetailsExternalId { get; set; }
    public int ItemTypeId { get; set; }
    public decimal SalePrice { get; set; }
    public decimal CostPrice { get; set; }
    public decimal MinPrice { get; set; }
    public int SortIndex { get; set; }
    public Guid? SizeId { get; set; }
    public string MeasureUnit { get; set; }
    public bool InternalOnly { get; set; }
    /// <summary>
    /// SellOnline and SellLocal start true and InternalOnly starts false, so an item left at its
    /// defaults is offered on both channels.
    /// </summary>
    public bool SellOnline { get; set; } = true;
    public bool SellLocal { get; set; } = true;

    public CreateItemRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.POST;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
