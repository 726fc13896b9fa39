/*
 * Declares the asynchronous contract for sales: reading an order or its status, changing order
 * status, and checking whether a customer has orders or completed orders.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.Providers.Application.Models;
using MeldaNia.Provider.Models.Sales;

namespace MeldaNia.Provider.Services;

public interface ISalesService
{
    Task<OrderResponse> GetOrderAsync(GetOrderRequest request, CancellationToken cancellationToken = default);

    Task<OrderStatusResponse> GetOrderStatusAsync(GetOrderStatusRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Changing status returns only the shared Response, so callers must call GetOrderStatusAsync
    /// to read the resulting status.
    /// </summary>
    Task<Response> ChangeOrderStatusAsync(ChangeOrderStatusRequest request, CancellationToken cancellationToken = default);

    Task<ExistsCustomerOrdersResponse> ExistsCustomerOrdersAsync(ExistsCustomerOrdersRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Shares ExistsCustomerOrdersResponse with ExistsCustomerOrdersAsync; only the request type
    /// separates the two checks.
    /// </summary>
    Task<ExistsCustomerOrdersResponse> ExistsCustomerCompletedOrdersAsync(ExistsCustomerCompletedOrdersRequest request, CancellationToken cancellationToken = default);
}
