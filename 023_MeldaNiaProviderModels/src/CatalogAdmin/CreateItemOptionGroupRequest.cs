/*
 * Builds a JSON POST that creates one option inside an item group for a merchant, with bearer
 * authentication added from the given token.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class CreateItemOptionGroupRequest : Request
{
    public Guid? Id { get; set; }
    public Guid MerchantId { get; set; }
    public Guid ItemGroupId { get; set; }
    /// <summary>
    /// ItemGroupId is always sent, while ItemId is nullable and may be left out.
    /// </summary>
    public Guid? ItemId { get; set; }
    public decimal? Quantity { get; set; }
    public decimal Price { get; set; }
    public string AnswerForCustomer { get; set; }
    public string AnswerForMerchant { get; set; }
    public decimal MinQty { get; set; }
    public decimal MaxQty { get; set; }
    /// <summary>
    /// Starts at 1 rather than 0, so a caller who never sets it sends a step of one unit.
    /// </summary>
    public decimal MultipleOf { get; set; } = 1;
    public decimal? PromoPrice { get; set; }
    public string Description { get; set; }
    public int SortIndex { get; set; }
    public int? OptionExternalId { get; set; }

    public CreateItemOptionGroupRequest(string accessToken, Guid merchantId)
    {
        ContentType = ContentType.Json;
        Method      = RequestMethod.POST;
        AddBearerAuthentication(accessToken);
        MerchantId = merchantId;
    }
}
