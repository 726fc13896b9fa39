/*
 * Contract returning order details found by table number instead of by order id.
 */
using ComandaApp.Contracts.Responses.Orders;

namespace ComandaApp.Application.UseCases.Tables.Interfaces
{
    public interface IGetOrderDetailsByTableUseCase
    {
        Task<OrderDetailsResponse> GetDetailsByTable(int tableNumber);
    }
}
