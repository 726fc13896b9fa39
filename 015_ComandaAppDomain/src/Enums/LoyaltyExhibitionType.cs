/*
 * Loyalty display choices. They are numbered from 1, so the zero default matches no member.
 */
namespace ComandaApp.Domain.Enums
{
    public enum LoyaltyExhibitionType
    {
        Points = 1,
        Cashback = 2,
        Both = 3
    }
}
