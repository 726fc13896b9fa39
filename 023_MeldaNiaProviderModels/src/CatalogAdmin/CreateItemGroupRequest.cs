/*
 * Builds a JSON POST that creates an item group under an existing item for one merchant, using the
 * GroupingType enum from the Catalog models.
 */
using Consumer.Providers.Application.Models;
using MeldaNia.Provider.Models.Catalog;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class CreateItemGroupRequest : Request
{
    public Guid? Id { get; set; }
    public Guid MerchantId { get; set; }
    public Guid ItemId { get; set; }
    public GroupingType GroupingType { get; set; }
    public string Name { get; set; }
    public decimal? Quantity { get; set; }
    public decimal? Price { get; set; }
    public string Description { get; set; }
    public int SortIndex { get; set; }
    /// <summary>
    /// Answer limits are whole numbers, while MinQtyItems and MaxQtyItems are decimals, so item
    /// quantities can be fractional.
    /// </summary>
    public int? MinQtyAnswer { get; set; }
    public int? MaxQtyAnswer { get; set; }
    public decimal? MinQtyItems { get; set; }
    public decimal? MaxQtyItems { get; set; }
    /// <summary>
    /// IsRequired is a plain bool and starts false, so a group is optional unless the caller sets
    /// it.
    /// </summary>
    public bool IsRequired { get; set; }
    public int? GroupExternalId { get; set; }
    public int? QuestionExternalId { get; set; }

    /// <summary>
    /// ItemId is not set here and stays Guid.Empty until assigned.
    /// </summary>
    public CreateItemGroupRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.POST;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
