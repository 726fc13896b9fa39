/*
 * Forwards a request to change an order's block status, along with the requestClosing flag, to the
 * order status service and returns its result.
 */
using ComandaApp.Application.UseCases.Tables.Interfaces;
using ComandaApp.Domain.Services.Orders.Interfaces.UpdateOrderStatus;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Tables;

public class UpdateTableStatusUseCase : IUpdateTableStatusUseCase
{
    private readonly IUpdateOrderStatusService _updateOrderStatusService;

    public UpdateTableStatusUseCase(IUpdateOrderStatusService updateOrderStatusService)
    {
        _updateOrderStatusService = updateOrderStatusService;
    }
    public async Task<bool> UpdateBlockStatus(int orderId, bool requestClosing)
    {
        // Only an id of exactly zero is rejected here; all other values are passed to the service
        // as they are.
        if (orderId == 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);

        return await _updateOrderStatusService.UpdateBlockStatus(orderId, requestClosing);
    }
}
