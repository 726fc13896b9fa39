namespace ComandaApp.Contracts.Requests.Payments;

/// <summary>
/// Log enviado pelo terminal de pagamento: o provedor (Cielo, Stone, iFood, PagBank, Getnet,
/// Mercado Pago ou Manual), se a operação deu certo e uma descrição livre.
/// </summary>
public class PaymentLogRequest
{
    public string Provider { get; set; } = string.Empty;
    public bool Success { get; set; }
    public string? Description { get; set; }
}
