namespace ComandaApp.Contracts.Responses.CashRegister;

/// <summary>
/// One movement of the open cash register: Type is "entrada" for payments and "saida" for
/// withdrawals; order fields are set only for payments.
/// </summary>
public class CashRegisterMovementResponse
{
    public string Type { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public decimal Value { get; set; }
    public DateTime Date { get; set; }
    public int? OrderId { get; set; }
    public int? OrderNumber { get; set; }
    public int? TableNumber { get; set; }
}
