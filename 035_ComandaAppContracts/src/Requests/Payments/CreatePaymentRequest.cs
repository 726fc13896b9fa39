namespace ComandaApp.Contracts.Requests.Payments;

/// <summary>
/// Request para criar um pagamento.
/// </summary>
public class CreatePaymentRequest
{
    /// <summary>
    /// ID do pedido que está sendo pago.
    /// </summary>
    public int OrderId { get; set; }

    /// <summary>
    /// Valor total que será pago.
    /// </summary>
    public decimal TotalValue { get; set; }

    /// <summary>
    /// Detalhes do item de pagamento.
    /// </summary>
    public PaymentItemRequest PaymentItem { get; set; } = new();
}

/// <summary>
/// Detalhamento do item de pagamento.
/// </summary>
public class PaymentItemRequest
{
    /// <summary>
    /// ID do método de pagamento.
    /// </summary>
    public int PaymentMethodId { get; set; }

    /// <summary>
    /// Valor do item de pagamento.
    /// </summary>
    public decimal Value { get; set; }

    /// <summary>
    /// Origem do identificador (padrão 1).
    /// </summary>
    public int OriginIdentifier { get; set; } = 1;

    /// <summary>
    /// ID do operador da máquina de cartão (opcional).
    /// </summary>
    public int? CardOperatorId { get; set; }

    /// <summary>
    /// ID da máquina de cartão (opcional).
    /// </summary>
    public int? PosId { get; set; }

    /// <summary>
    /// Número de autorização da transação (opcional).
    /// </summary>
    public string? AuthorizationNumber { get; set; }

    /// <summary>
    /// NSU da transação (opcional).
    /// </summary>
    public string? NsuTransaction { get; set; }
}
