/*
 * Returns a customer's id and name, with phone and email left nullable.
 */
namespace ComandaApp.Domain.Models.Responses;

public class SearchCustomerResponseDto
{
    public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string? MainPhone { get; set; }
        public string? Email { get; set; }
}
