/*
 * Sets or clears the table number of an open order. A missing order and an already-closed order
 * are both treated as not found.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Orders.Management.UpdateTable;

public class UpdateOrderTableUseCase : IUpdateOrderTableUseCase
{
    private readonly IReadOnlyOrderRepository _orderRepository;

    public UpdateOrderTableUseCase(IReadOnlyOrderRepository orderRepository)
    {
        _orderRepository = orderRepository;
    }

    public async Task Execute(int orderId, UpdateOrderTableRequest request)
    {
        var order = await _orderRepository.GetOrderByIdAsync(orderId);

        // A set CloseDate marks the order closed, and closed orders get the same not-found error
        // as missing ones.
        if (order == null || order.CloseDate != null)
        {
            throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);
        }

        // A null request number passes on as null, which clears the order's table.
        short? tableNumber = request.TableNumber.HasValue
            ? (short?)request.TableNumber.Value
            : null;

        await _orderRepository.UpdateOrderTableNumberAsync(orderId, tableNumber);
    }
}
