/*
 * Selects whether an adjustment amount is read as a fixed value or a percentage.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public enum FeesDiscountsField
{
    Value = 1,
    Percentage = 2,
}
