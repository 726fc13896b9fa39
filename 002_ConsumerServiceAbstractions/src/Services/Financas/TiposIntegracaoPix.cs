/*
 * Pix integration kinds; Iugu is zero, so it is the default value.
 */
namespace Consumer.ServiceAbstractions.Services.Financas
{
    public enum TiposIntegracaoPix
    {
        Iugu = 0,

        TefElgin = 1,

        ConsumerPay = 2
    }
}
