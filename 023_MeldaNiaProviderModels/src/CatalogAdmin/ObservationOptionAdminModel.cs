using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

/// <summary>
/// Points one observation option to its item group, product and product category.
/// </summary>
public class ObservationOptionAdminModel
{
    public Guid ItemOptionGroupId { get; set; }
    public Guid ItemGroupId { get; set; }
    public Guid ProductId { get; set; }
    public string ProductName { get; set; }
    public Guid ProductCategoryId { get; set; }
}
