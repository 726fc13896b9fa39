/*
 * Reports how many top-level, non-service items of an order still lack a printed consumption slip,
 * and lists the printed ones with id, name and quantity. The order must exist, but a deleted order
 * is not rejected, and a null quantity is shown as 1.
 */
using ComandaApp.Contracts.Responses.Print;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Exception;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Print;

public class GetConsumptionFormsStatusService(
    IReadOnlyOrderRepository orderRepository,
    IReadOnlyOrderItemRepository orderItemRepository) : IGetConsumptionFormsStatusService
{
    public async Task<ConsumptionFormsStatusResponse> GetStatus(int orderId)
    {
        var order = await orderRepository.GetOrderByIdAsync(orderId, true);
        if (order is null)
            throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        // Filtrar itens pais (sem ParentId) exceto os do tipo 8
        var parentItems = (await orderItemRepository.GetOrderItemsForConsumptionFormAsync(orderId))
            .Where(i => i.ParentId == null && i.OrderItemTypeId != (int)OrderItemTypes.Service)
            .ToList();

        // Any flag other than 'S', including an unset one, counts as pending, which matches the
        // selection used when slips are printed.
        var pendingCount  = parentItems.Count(i => i.PrintedConsumptionForm != 'S');
        var printedItems  = parentItems
            .Where(i => i.PrintedConsumptionForm == 'S')
            .Select(i => new ConsumptionFormPrintedItemResponse
            {
                OrderItemId = i.Id,
                ProductName = i.ProductName ?? string.Empty,
                Quantity    = i.Quantity ?? 1
            })
            .ToList();

        return new ConsumptionFormsStatusResponse
        {
            PendingCount  = pendingCount,
            PrintedItems  = printedItems
        };
    }
}
