/*
 * Selects whether an order adjustment is a discount or a service fee.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public enum FeesDiscountsOption
{
    Discount = 1,
    ServiceFee = 2
}
