/*
 * Shapes category listings: a counted list of categories tagged with a type string, and a second
 * counted list of another entry type without that string.
 */
namespace ComandaApp.Contracts.Responses.Catalog.Categories;

public class CategoriesResponse
{
    public int TotalCount { get; set; }
    public string Type { get; set; } = string.Empty;
    public List<CategoryResponse> Categories { get; set; } = [];
}

public class CategoriesWithProductsResponse
{
    public int TotalCount { get; set; }
    public List<CategoryWithProductsResponse> Categories { get; set; } = [];
}

public class CategoryResponse
{
    public int Id { get; set; }
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// The number of products in the category, sent as a plain count.
    /// </summary>
    public int ProductCount { get; set; }
}
