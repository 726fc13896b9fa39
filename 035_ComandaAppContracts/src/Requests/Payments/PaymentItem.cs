/*
 * One payment entry: its method, amount, and optional card operator, Pos id, authorization number
 * and Nsu transaction.
 */
namespace ComandaApp.Contracts.Requests.Payments;

public class PaymentItem
{
    public int OriginIdentifier { get; set; } = 1; 
    public int PaymentMethodId  { get; set; }
    public decimal Value { get; set; }
    public int? CardOperatorId { get; set; }
    public int? PosId { get; set; }
    public string AuthorizationNumber { get; set; }
    public string NsuTransaction { get; set; }
}
