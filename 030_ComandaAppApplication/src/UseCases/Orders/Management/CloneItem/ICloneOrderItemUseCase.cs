/*
 * Clones one item of an order and reports success as a bool.
 */
namespace ComandaApp.Application.UseCases.Orders.Management.CloneItem;

public interface ICloneOrderItemUseCase
{
    Task<bool> Execute(
        int orderId,
        int orderItemId);
}
