/*
 * Response for one complement choice, with the product and product detail it points to, a display
 * name and an additional price.
 */
namespace ComandaApp.Domain.Models.Responses
{
    public class ComplementOptionResponseDto
    {
        public int ProductId { get; set; }
        public int ProductDetailId { get; set; }
        public string Name { get; set; } = string.Empty;
        public decimal AdditionalPrice { get; set; }
    }
}
