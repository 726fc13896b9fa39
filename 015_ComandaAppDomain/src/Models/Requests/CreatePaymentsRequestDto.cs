/*
 * Carries one payment for an order; the card-related fields are optional, and computed flags
 * classify the payment by its origin and method.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Requests;

public class CreatePaymentsRequestDto
{
    public int OrderId { get; set; } 
    public decimal TotalValue { get; set; }
    public PaymentItemDto PaymentItem { get; set; } = new();
}

public class PaymentItemDto
{  
    public PaymentOriginType OriginIdentifier { get; set; }
    public int PaymentMethodId { get; set; }
    public decimal Value { get; set; }
    
    public int? CardOperatorId { get; set; }
    public int? PosId { get; set; }
    public string? AuthorizationNumber { get; set; }
    public long? NsuTransaction { get; set; }

    /// <summary>
    /// A payment counts as manual only when its origin is exactly SmartPosManual.
    /// </summary>
    public bool IsManualPayment => OriginIdentifier is PaymentOriginType.SmartPosManual;
    
    /// <summary>
    /// Depends on the numeric order of PaymentOriginType: any origin with a higher value than
    /// SmartPosManual counts as integrated, so reordering that enum changes this result.
    /// </summary>
    public bool IsIntegratedPayment => OriginIdentifier > PaymentOriginType.SmartPosManual;
    
    /// <summary>
    /// Matches the int PaymentMethodId against PaymentMethodType constants; the pattern only
    /// compiles while those members are int constants.
    /// </summary>
    public bool IsCardOrVoucher => PaymentMethodId is PaymentMethodType.Credito or PaymentMethodType.Debito or PaymentMethodType.VoucherAlimentacao or PaymentMethodType.ValeRefeicao;
    
    public bool IsPix => PaymentMethodId is PaymentMethodType.Pix or PaymentMethodType.PixInter;
}
