/*
 * Holds one item as the admin API returns it, mirroring the create request's fields and adding
 * Paused, Deleted and UpdatedAt.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class ItemAdminResponse : Response
{
    public Guid Id { get; set; }
    public Guid CategoryId { get; set; }
    /// <summary>
    /// Unlike the create request, both external product numbers are plain int here, so they cannot
    /// carry null.
    /// </summary>
    public int ProductExternalId { get; set; }
    public int ProductDetailsExternalId { get; set; }
    public Guid? ProductId { get; set; }
    public int ItemTypeId { get; set; }
    public Guid? SizeId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public decimal SalePrice { get; set; }
    public decimal CostPrice { get; set; }
    public decimal MinPrice { get; set; }
    public string MeasureUnit { get; set; }
    public bool InternalOnly { get; set; }
    public int SortIndex { get; set; }
    public bool SellOnline { get; set; }
    public bool SellLocal { get; set; }
    /// <summary>
    /// Paused and Deleted exist only on this response, not on the create request.
    /// </summary>
    public bool Paused { get; set; }
    public bool Deleted { get; set; }
    /// <summary>
    /// Nullable, so an item without a recorded update time reads as null.
    /// </summary>
    public DateTime? UpdatedAt { get; set; }
}
