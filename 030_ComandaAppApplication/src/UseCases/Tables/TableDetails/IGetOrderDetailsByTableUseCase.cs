/*
 * Fetches order details by table number rather than by order id.
 */
using ComandaApp.Contracts.Responses.Orders.Items;

namespace ComandaApp.Application.UseCases.Tables.TableDetails;

public interface IGetOrderDetailsByTableUseCase
{
    Task<OrderDetailsResponse> Execute(int tableNumber);
}
