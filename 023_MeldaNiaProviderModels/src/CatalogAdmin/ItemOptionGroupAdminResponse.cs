/*
 * Holds one item option as the admin API returns it, adding Deleted and UpdatedAt to the create
 * request's fields.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class ItemOptionGroupAdminResponse : Response
{
    public Guid Id { get; set; }
    public Guid ItemGroupId { get; set; }
    public Guid? ItemId { get; set; }
    public decimal? Quantity { get; set; }
    public decimal Price { get; set; }
    public int? OptionExternalId { get; set; }
    public string AnswerForCustomer { get; set; }
    public string AnswerForMerchant { get; set; }
    public decimal MinQty { get; set; }
    public decimal MaxQty { get; set; }
    /// <summary>
    /// Has no default here, unlike the create request where MultipleOf starts at 1.
    /// </summary>
    public decimal MultipleOf { get; set; }
    public decimal? PromoPrice { get; set; }
    public string Description { get; set; }
    public int SortIndex { get; set; }
    public bool Deleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
}
