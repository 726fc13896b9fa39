/*
 * Describes one product detail with its sale price and lists of observations, complements and
 * questions, each starting empty rather than null; PromotionType may stay null.
 */
namespace ComandaApp.Domain.Models.Responses;

public class ProductDetailResponseDto
{
    public int ProductId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public int ProductDetailId { get; set; }
        public decimal SalePrice { get; set; }
        public List<ObservationOptionResponseDto> Observations { get; set; } = new();
        public List<ComplementOptionResponseDto> Complements { get; set; } = new();
        public List<QuestionResponseDto> Questions { get; set; } = new();
        public bool Promotion { get; set; }
        public string? PromotionType { get; set; }
}
