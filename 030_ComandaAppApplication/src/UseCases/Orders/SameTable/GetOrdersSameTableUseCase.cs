/*
 * Lists the open orders that share a table with a given order. The order is loaded, and one
 * without a table number yields an empty response. Otherwise the repository is asked for open
 * orders on that table, with the order's own id passed along. Each result is mapped to a summary
 * item.
 */
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Orders.SameTable;

public class GetOrdersSameTableUseCase : IGetOrdersSameTableUseCase
{
    private readonly IReadOnlyOrderRepository _orderRepository;

    public GetOrdersSameTableUseCase(IReadOnlyOrderRepository orderRepository)
    {
        _orderRepository = orderRepository;
    }

    public async Task<OrderSameTableResponse> Execute(int orderId)
    {
        var order = await _orderRepository.GetOrderByIdAsync(orderId);

        if (order == null)
            throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        if (!order.TableNumber.HasValue)
            return new OrderSameTableResponse();

        var openOrders = await _orderRepository.GetOpenOrdersByTableNumberAsync(
            order.TableNumber.Value,
            orderId);

        // A missing creator, contact or name gives an empty user name, and a missing order number
        // becomes its default value.
        return new OrderSameTableResponse
        {
            Orders = openOrders
                .Select(o => new OrderSameTableItem
                {
                    OrderId = o.Id,
                    Number = o.Number.GetValueOrDefault(),
                    TotalAmount = o.TotalValue,
                    OpenedAt = o.OpeningDate,
                    UserName = o.CreatorUser?.Contact?.Name ?? string.Empty
                })
                .ToList()
        };
    }
}
