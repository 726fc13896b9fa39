/*
 * Response for one category with its description, type text, product count and product list, where
 * ProductCount is set on its own and is not derived from Products.
 */
namespace ComandaApp.Domain.Models.Responses
{
    public class CategoryWithProductsResponseDto
    {
        public int Id { get; set; }
        public string Description { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public int ProductCount { get; set; }
        public List<ProductResponseDto> Products { get; set; } = [];
    }
}
