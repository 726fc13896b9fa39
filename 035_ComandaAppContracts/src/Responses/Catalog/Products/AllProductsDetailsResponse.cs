/*
 * Wraps a list of product details, which is empty rather than null by default.
 */
namespace ComandaApp.Contracts.Responses.Catalog.Products;
public class AllProductsDetailsResponse
{
    public List<ProductDetailsResponse> Products { get; set; } = new List<ProductDetailsResponse>();
}
