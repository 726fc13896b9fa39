/*
 * Sets an order's tag by forwarding the order id and tag text to the order repository, always
 * passing true as its third argument.
 */
using ComandaApp.Domain.Repositories.Orders;

namespace ComandaApp.Domain.Services.Orders.CreateAndUpdate.Helpers;

public class TagHelper
{
    private readonly IReadOnlyOrderRepository _orderRepository;

    public TagHelper(IReadOnlyOrderRepository orderRepository)
    {
        _orderRepository = orderRepository;
    }

    public async Task UpdateOrderTagAsync(int orderId, string tag)
    {
        await _orderRepository.UpdateOrderTagAsync(orderId, tag, true);
    }
}
