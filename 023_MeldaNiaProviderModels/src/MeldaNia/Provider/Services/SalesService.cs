/*
 * Reads and changes orders on the sales API. Each method requires HasAuthentication, throwing
 * UnauthorizedAccessException otherwise. It then builds a ResourceUrl from SalesApiAddress and an
 * OrderId or CustomerId taken from the request, and returns the inherited RequestAsync result
 * unchanged. Reading and changing an order's status use the same /status URL and are told apart
 * only by the HTTP method each request type carries.
 */
using MeldaNia.Provider.Models.Sales;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Consumer.Providers.Application.Models;
using System.Net.Http;
using Consumer.Providers.Application.Services;

namespace MeldaNia.Provider.Services
{
    public class SalesService :  BaseService, ISalesService
    {
        private readonly MeldaNiaSettings _settings;

        public SalesService(MeldaNiaSettings settings, IHttpClientFactory clientFactory, ILogger logger, Action<IBaseService> initOptions = null) :
                base(clientFactory, logger, initOptions)
        {
            _settings = settings;
        }

        #region Orders

        /// <summary>
        /// Async Method to get a order
        /// </summary>
        public async Task<OrderResponse> GetOrderAsync(GetOrderRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // The order id is interpolated as-is. OrderId "100" yields .../orders/100, while a
            // null id yields .../orders/.
            request.ResourceUrl = $"{_settings.SalesApiAddress}/orders/{request.OrderId}";

            var response = await base.RequestAsync
                        <GetOrderRequest, OrderResponse>(request, cancellationToken);
            return response;
        }

        /// <summary>
        /// Async Method to get the order status
        /// </summary>
        public async Task<OrderStatusResponse> GetOrderStatusAsync(GetOrderStatusRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{_settings.SalesApiAddress}/orders/{request.OrderId}/status";
            var response = await base.RequestAsync
                        <GetOrderStatusRequest, OrderStatusResponse>(request, cancellationToken);
            return response;
        }

        /// <summary>
        /// Async Method to change the status of order
        /// </summary>
        public async Task<Response> ChangeOrderStatusAsync(ChangeOrderStatusRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // This is the same URL as GetOrderStatusAsync. The PUT comes from the
            // ChangeOrderStatusRequest constructor, so a request whose Method was changed
            // afterwards is sent with that method instead.
            request.ResourceUrl = $"{_settings.SalesApiAddress}/orders/{request.OrderId}/status";
            var response = await base.RequestAsync
                        <ChangeOrderStatusRequest, Response>(request, cancellationToken);
            return response;
        }


        /// <summary>
        /// Async Method to verify if there is a order
        /// </summary>
        public async Task<ExistsCustomerOrdersResponse> ExistsCustomerOrdersAsync(ExistsCustomerOrdersRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // With CustomerId "3" the path is .../customers/3/orders/exists.
            request.ResourceUrl = $"{_settings.SalesApiAddress}/customers/{request.CustomerId}/orders/exists";
            var response = await base.RequestAsync
                        <ExistsCustomerOrdersRequest, ExistsCustomerOrdersResponse>(request, cancellationToken);
            return response;
        }

        /// <summary>
        /// Async Method to verify if there is a completed order to given customer
        /// </summary>
        public async Task<ExistsCustomerOrdersResponse> ExistsCustomerCompletedOrdersAsync(ExistsCustomerCompletedOrdersRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{_settings.SalesApiAddress}/customers/{request.CustomerId}/orders/has-completed";
            // This reuses ExistsCustomerOrdersResponse, so callers read the completed-orders
            // answer through the same type as the general existence check; only the path differs.
            var response = await base.RequestAsync
                        <ExistsCustomerCompletedOrdersRequest, ExistsCustomerOrdersResponse>(request, cancellationToken);
            return response;
        }

        #endregion Orders
    }
}
