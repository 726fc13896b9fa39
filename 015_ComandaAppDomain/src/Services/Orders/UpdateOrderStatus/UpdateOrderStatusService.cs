/*
 * Toggles the bill-request flags on an open order and persists them through the unit of work.
 */
using ComandaApp.Exception;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Tables;
using ComandaApp.Domain.Services.Orders.Interfaces.UpdateOrderStatus;

namespace ComandaApp.Domain.Services.Orders.UpdateOrderStatus;

public class UpdateOrderStatusService : IUpdateOrderStatusService
{
    private readonly IReadOnlyTableRepository _readOnlyTableRepository;
    private readonly ISystemRepository _generalSystemRepository;
    private readonly IReadOnlyOrderRepository _orderRepository;
    private readonly IUnitOfWork _unitOfWork;

    public UpdateOrderStatusService(IReadOnlyTableRepository readOnlyTableRepository,
        ISystemRepository generalSystemRepository, IReadOnlyOrderRepository orderRepository, IUnitOfWork unitOfWork)
    {
        _readOnlyTableRepository = readOnlyTableRepository;
        _generalSystemRepository = generalSystemRepository;
        _orderRepository = orderRepository;
        _unitOfWork = unitOfWork;
    }

    /// <summary>
    /// Missing orders throw NotFound, and deleted or closed orders throw BadRequest. Returns true
    /// whenever no exception is thrown.
    /// </summary>
    public async Task<bool> UpdateBlockStatus(int orderId, bool requestClosing)
    {
        var order = await _orderRepository.GetOrderByIdAsync(orderId, false)
                 ?? throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        if (order.DeleteDate != null)
        {
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_DELETED);
        }

        if (order.CloseDate != null)
        {
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ALREADY_CLOSED);
        }

        // Requesting sets RequestedAccount to 'S'. RequestedPrinting becomes 'S' only if the
        // system setting asks for a bill printout on closing; otherwise it is left as it was.
        // Cancelling resets both flags to 'N'.
        if (requestClosing)
        {
            order.RequestedAccount = 'S';

            var config = await _generalSystemRepository.GetConfigurationSystemAsync();

            // The property pattern is false for a null configuration, so a missing configuration
            // leaves printing unchanged.
            if (config is { PrintBillWhenClosing: 'S' })
            {
                order.RequestedPrinting = 'S';
            }
        }
        else
        {
            order.RequestedAccount = 'N';
            order.RequestedPrinting = 'N';
        }

        await _unitOfWork.UpdateAsync(order);
        await _unitOfWork.SaveChangesAsync();

        return true;
    }
}
