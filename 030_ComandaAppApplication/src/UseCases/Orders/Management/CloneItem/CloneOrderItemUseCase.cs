/*
 * Duplicates an order item. The clone service builds a create request from the existing item in
 * the given order, and the create-and-insert use case then places that request like a new one.
 */
using ComandaApp.Application.Services.Orders.CloneItem;
using ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert;

namespace ComandaApp.Application.UseCases.Orders.Management.CloneItem;

public class CloneOrderItemUseCase : ICloneOrderItemUseCase
{
    private readonly ICloneOrderItemService _cloneService;
    private readonly ICreateAndInsertUseCase _createAndInsertUseCase;

    public CloneOrderItemUseCase(
        ICloneOrderItemService cloneService,
        ICreateAndInsertUseCase createAndInsertUseCase)
    {
        _cloneService = cloneService;
        _createAndInsertUseCase = createAndInsertUseCase;
    }

    public async Task<bool> Execute(int orderId, int orderItemId)
    {
        var createOrderRequest = await _cloneService
            .CloneOrderItemAsync(orderId, orderItemId);

        // String.Empty is passed as the second argument. Any failure in the clone or the insert
        // surfaces as an exception, so the method returns true only after both succeed.
        await _createAndInsertUseCase.Execute(createOrderRequest, string.Empty);

        return true;
    }
}
