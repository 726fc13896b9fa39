/*
 * Describes one recorded payment with method, value, cash register, date, attendant and origin.
 * Card fields are all nullable.
 */
namespace ComandaApp.Contracts.Responses.Payments;

public class PaymentResponse
{
    public int PaymentId { get; set; }
    public string PaymentMethodDescription { get; set; } = string.Empty;
    public decimal Value { get; set; }
    public int CashRegisterId { get; set; }
    public DateTime? PaymentDate { get; set; }
    public string AttendantName { get; set; } = string.Empty;
    public string Origin { get; set; } = string.Empty;
    public string? CardOperatorName { get; set; }
    public string? AuthorizationNumber { get; set; }
    /// <summary>
    /// Transaction number is a nullable long, while PosId is a nullable int.
    /// </summary>
    public long? TransactionNsu { get; set; }
    public int? PosId { get; set; }
    public string? PosName { get; set; }
}
