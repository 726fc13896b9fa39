/*
 * Lists a product with its category, type, optional default detail and price, and nullable
 * promotional name, price and type. Sizes starts empty and holds per-size entries with their own
 * prices and promotional fields.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Responses;

public class ProductResponseDto
{
    public int ProductId { get; set; }
        public int CategoryId { get; set; }
        public ProductTypes ProductType { get; set; }
        public int? ProductDetailId { get; set; }
        public decimal? SalePrice { get; set; }
        public string ProductName { get; set; } = string.Empty;
        public string CategoryName { get; set; } = string.Empty;
        public string? PromotionalProductName { get; set; }
        public decimal? PromotionalProductPrice { get; set; }

        public string? PromotionalProductType { get; set; }
        public bool HasQuestions { get; set; }
        public List<ProductSizeResponseDto> Sizes { get; set; } = new();
}
