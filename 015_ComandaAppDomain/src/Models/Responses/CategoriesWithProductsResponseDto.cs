/*
 * Response that holds a total count beside a list of categories with their products.
 */
namespace ComandaApp.Domain.Models.Responses
{
    public class CategoriesWithProductsResponseDto
    {
        public int TotalCount { get; set; }
        public List<CategoryWithProductsResponseDto> Categories { get; set; } = [];
    }
}
