/*
 * Reads the fees and discounts of an order by its id.
 */
using ComandaApp.Contracts.Responses.Orders;

namespace ComandaApp.Application.UseCases.Orders.Management.FeesDiscounts;

public interface IGetOrderFeesDiscountsUseCase
{
    Task<OrderFeesDiscountsResponse> Execute(int orderId);
}
