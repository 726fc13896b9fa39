/*
 * Only one loyalty view mode exists. Its value is 1, so the zero default matches no member.
 */
namespace ComandaApp.Domain.Enums;

public enum LoyaltyVisualizationMode
{
    Pointing = 1,
}
