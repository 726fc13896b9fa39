/*
 * Carries the people count, an optional observation, and the order's decimal totals for items,
 * service, discount and overall value.
 */
namespace ComandaApp.Domain.Models.Requests;

public class UpdateNewOrderPropertiesRequestDto
{
    public int PeopleQuantity { get; set; }
    public string? Observation { get; set; }
    public decimal ItemsTotal { get; set; }
    public decimal ServiceTotal { get; set; }
    public decimal TotalValue { get; set; }
    public decimal DiscountTotal { get; set; }
}
