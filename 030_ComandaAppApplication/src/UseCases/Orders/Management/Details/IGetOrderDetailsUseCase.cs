/*
 * Fetches the details of one order by id as an order details response.
 */
using ComandaApp.Contracts.Responses.Orders.Items;

namespace ComandaApp.Application.UseCases.Orders.Management.Details;

public interface IGetOrderDetailsUseCase
{
    Task<OrderDetailsResponse> Execute(
        int orderId
    );
}
