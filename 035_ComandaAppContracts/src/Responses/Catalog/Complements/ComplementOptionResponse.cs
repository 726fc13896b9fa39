/*
 * One complement choice, identified by product and product-detail ids, with the additional price
 * it adds.
 */
namespace ComandaApp.Contracts.Responses.Catalog.Complements;

public class ComplementOptionResponse
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal AdditionalPrice { get; set; }
}
