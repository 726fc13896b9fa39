using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Contracts.Responses.Catalog.Categories;

/// <summary>
/// Category with the products listed in it.
/// </summary>
public class CategoryWithProductsResponse
{
    public int Id { get; set; }
    public string Description { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public int ProductCount { get; set; }
    public List<ProductResponse> Products { get; set; } = [];
}
