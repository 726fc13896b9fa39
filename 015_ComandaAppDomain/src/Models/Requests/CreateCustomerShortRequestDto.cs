/*
 * Carries the short set of fields for creating a customer; Email is nullable and initialized with
 * null!, so it starts null.
 */
namespace ComandaApp.Domain.Models.Requests;

public class CreateCustomerShortRequestDto
{
    public string Name { get; set; } = string.Empty;
    public string? Email { get; set; } = null!;
    public string Phone { get; set; } = string.Empty;
    public string? PostalCode { get; set; }
    public string? Number { get; set; }
}
