/*
 * Payment method codes with sparse, fixed numbers. They are stored and compared by value, so
 * existing values must stay unchanged when members are added.
 */
namespace ComandaApp.Domain.Enums;

/// <summary>
/// https://fiscal.readme.io/reference/tmeiopagto-1.
/// </summary>
public enum PaymentMethodTypes
{
    Dinheiro = 1,
    CartaoCredito = 3,
    CartaoDebito = 4,
    ValeAlimentacao = 10,
    ValeRefeicao = 11,
    PixPagtoInstantaneo = 18,
    PixOnline = 21,
    Outros = 99
}
