/*
 * Gives one size of a product: detail id, size id, name and acronym, an optional sale price, a
 * questions flag and nullable promotional fields.
 */
namespace ComandaApp.Domain.Models.Responses;

public class ProductSizeResponseDto
{
    public int ProductDetailId { get; set; }
        public int SizeId { get; set; }
        public string SizeName { get; set; } = string.Empty;
        public string Acronym { get; set; } = string.Empty;
        public decimal? SalePrice { get; set; }
        public bool HasQuestions { get; set; }
        public string? PromotionalProductName { get; set; }
        public decimal? PromotionalProductPrice { get; set; }

        public string? PromotionalProductType { get; set; }
}
