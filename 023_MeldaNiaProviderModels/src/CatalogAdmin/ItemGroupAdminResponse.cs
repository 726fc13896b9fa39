/*
 * Holds one item group as the admin API returns it, reusing GroupingType from the Catalog models.
 */
using Consumer.Providers.Application.Models;
using MeldaNia.Provider.Models.Catalog;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class ItemGroupAdminResponse : Response
{
    public Guid Id { get; set; }
    public Guid ItemId { get; set; }
    public int? GroupExternalId { get; set; }
    public GroupingType GroupingType { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Quantity, Price and both answer and item limits are nullable, so a group can leave any of
    /// them unset.
    /// </summary>
    public decimal? Quantity { get; set; }
    public decimal? Price { get; set; }
    public int? QuestionExternalId { get; set; }
    public string Description { get; set; }
    public int SortIndex { get; set; }
    public int? MinQtyAnswer { get; set; }
    public int? MaxQtyAnswer { get; set; }
    public decimal? MinQtyItems { get; set; }
    public decimal? MaxQtyItems { get; set; }
    public bool IsRequired { get; set; }
    /// <summary>
    /// Deleted and UpdatedAt are not on the create request; UpdatedAt is null when no time was
    /// returned.
    /// </summary>
    public bool Deleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
}
