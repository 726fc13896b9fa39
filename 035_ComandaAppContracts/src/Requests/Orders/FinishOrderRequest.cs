namespace ComandaApp.Contracts.Requests.Orders;

/// <summary>
/// Closes an order, optionally recording the customer document.
/// </summary>
public class FinishOrderRequest
{
    public int OrderId { get; set; }
    /// <summary>
    /// Documento do cliente (CPF/CNPJ).
    /// </summary>
    public string? DocumentNumber { get; set; }
    /// <summary>
    /// Type code for DocumentNumber; both are optional.
    /// </summary>
    public int? DocumentType { get; set; }
}
