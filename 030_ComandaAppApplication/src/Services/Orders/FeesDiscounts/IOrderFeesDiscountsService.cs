/*
 * Declares how an order's fees and discounts are loaded and saved.
 */
using ComandaApp.Contracts.Requests.Orders;

namespace ComandaApp.Application.Services.Orders.FeesDiscounts;

public interface IOrderFeesDiscountsService
{
    Task<OrderFeesDiscounts> LoadAsync(int orderId);
    /// <summary>
    /// Takes the loaded current state together with the option to change and the new amount.
    /// </summary>
    Task SaveAsync(OrderFeesDiscounts current, FeesDiscountsOption option, FeesDiscountsAmount change);
}
