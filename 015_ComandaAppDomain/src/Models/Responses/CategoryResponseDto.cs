/*
 * Response describing a category by its id and description, plus a product count.
 */
namespace ComandaApp.Domain.Models.Responses
{
    public class CategoryResponseDto
    {
        public int Id { get; set; }
        public string Description { get; set; } = string.Empty;
        public int ProductCount { get; set; }
    }
}
