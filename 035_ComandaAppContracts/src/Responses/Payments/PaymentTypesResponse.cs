/*
 * Pairs the available payment types with the list of POS terminals, and holds a method, value and
 * optional note per payment.
 */
namespace ComandaApp.Contracts.Responses.Payments;

public class PaymentMethodResponse
{
    public string Method { get; set; } = string.Empty;
    public string? Observation { get; set; }
    public decimal Value { get; set; }
}

public class PaymentTypesResponse
{
    public List<PaymentsResponse> Payments { get; set; } = [];
    public List<PosResponse> PosList { get; set; } = [];
}
