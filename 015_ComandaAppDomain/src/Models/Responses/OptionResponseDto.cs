/*
 * Response describing one selectable option with its text, count limits, step, promotional and
 * additional prices, and sort position.
 */
namespace ComandaApp.Domain.Models.Responses
{
    public class OptionResponseDto
    {
        public int Id { get; set; }
        public string Text { get; set; } = string.Empty;
        public decimal MinCount { get; set; }
        public decimal MaxCount { get; set; }
        public decimal MultipleOf { get; set; }
        public decimal PromoPrice { get; set; }
        public decimal AdditionalPrice { get; set; }

        /// <summary>
        /// Both ids are nullable, so an option need not point to a product or a product detail.
        /// </summary>
        public int? ProductDetailId { get; set; }
        public int? ProductId { get; set; }
        public int SortIndex { get; set; }
    }
}
