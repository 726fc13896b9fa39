/*
 * Identifies where a coupon came from; Consumer is zero, the enum default.
 */
namespace Consumer.ServiceAbstractions.Services.Cupons.CupomModels
{
    public enum OrigensCupom
    {
        Consumer = 0,
        MeldaNia = 1,
    }
}
