/*
 * Response wrapper holding a list of product details, empty by default.
 */
namespace ComandaApp.Domain.Models.Responses
{
    public class AllProductsDetailsResponseDto
    {
        public List<ProductDetailResponseDto> Products { get; set; } = [];
    }
}
