/*
 * Plain data holder with no logic: an id, product and product-detail ids, a price and a product
 * name.
 */
namespace ComandaApp.Contracts.Responses.Catalog.Wizards;

public class WizardAdditionalQuestionResponse
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public decimal Price { get; set; }
    public string ProductName { get; set; } = string.Empty;
}
