/*
 * One payment line: a method label, an optional observation and the amount.
 */
namespace ComandaApp.Contracts.Responses.Orders;

public class PaymentMethodResponse
{
    public string Method { get; set; } = string.Empty;
    public string Observation { get; set; }
    public decimal Value { get; set; }
}
