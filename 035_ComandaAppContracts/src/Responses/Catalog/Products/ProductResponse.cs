/*
 * Lists products for a catalog view with counts. Each product carries its category, type code and
 * optional single price. It also carries a list of sizes, each with its own detail id, acronym,
 * price and promotion fields. Product-level detail id and price are nullable, while each size
 * always has a detail id.
 */
namespace ComandaApp.Contracts.Responses.Catalog.Products;

public class ProductResponse
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public string ProductDescription { get; set; } = string.Empty;
    public int CategoryId { get; set; }
    public string CategoryName { get; set; } = string.Empty;
    /// <summary>
    /// The product type is sent as a raw integer code.
    /// </summary>
    public int ProductType { get; set; }
    /// <summary>
    /// Nullable at product level; when pricing is kept per size, the values are read from Sizes
    /// instead.
    /// </summary>
    public int? ProductDetailId { get; set; }
    public decimal? SalePrice { get; set; }
    public string? PromotionalProductName { get; set; }
    public decimal? PromotionalProductPrice { get; set; }
    public string? PromotionalProductType { get; set; }
    /// <summary>
    /// HasQuestions appears both on the product and on each size, so each level can be checked
    /// separately.
    /// </summary>
    public bool HasQuestions { get; set; }
    public List<ProductSizeResponse> Sizes { get; set; } = [];
}

public class ProductSizeResponse
{
    public int ProductDetailId { get; set; }
    public string SizeName { get; set; } = string.Empty;
    public string ProductDescription { get; set; } = string.Empty;
    public int SizeId { get; set; }
    public string Acronym { get; set; } = string.Empty;
    /// <summary>
    /// Sale price is nullable per size, just as it is at product level.
    /// </summary>
    public decimal? SalePrice { get; set; }
    public bool HasQuestions { get; set; }
    public string? PromotionalProductName { get; set; }
    public decimal? PromotionalProductPrice { get; set; }
    public string? PromotionalProductType { get; set; }
}

public class ProductsResponse
{
    public int TotalCount { get; set; }
    public List<ProductResponse> Products { get; set; } = [];
}
