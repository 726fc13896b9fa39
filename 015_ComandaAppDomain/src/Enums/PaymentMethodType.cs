namespace ComandaApp.Domain.Enums;

/// <summary>
/// Payment method ids as int constants, so PaymentMethodId can be matched against them in
/// patterns; the numbers are those of PaymentMethodTypes (21 is the Pix the mappers treat as Pix).
/// </summary>
public static class PaymentMethodType
{
    public const int Credito = (int)PaymentMethodTypes.CartaoCredito;
    public const int Debito = (int)PaymentMethodTypes.CartaoDebito;
    public const int VoucherAlimentacao = (int)PaymentMethodTypes.ValeAlimentacao;
    public const int ValeRefeicao = (int)PaymentMethodTypes.ValeRefeicao;
    public const int Pix = (int)PaymentMethodTypes.PixPagtoInstantaneo;
    public const int PixInter = (int)PaymentMethodTypes.PixOnline;
}
