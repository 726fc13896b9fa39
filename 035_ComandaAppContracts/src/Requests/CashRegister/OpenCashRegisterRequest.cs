namespace ComandaApp.Contracts.Requests.CashRegister;

/// <summary>
/// Opens the till with the given starting balance.
/// </summary>
public class OpenCashRegisterRequest
{
    public decimal InitialBalance { get; set; }

    /// <summary>
    /// Observação opcional de abertura.
    /// </summary>
    public string? Observation { get; set; }
}
