/*
 * Looks up order details for a table number on behalf of the logged-in user. It first loads the
 * current user, then passes that user and the table number to the order-details service.
 */
using ComandaApp.Application.Services.Orders.GetDetails;
using ComandaApp.Contracts.Responses.Orders.Items;
using ComandaApp.Domain.Security.UserLogged;

namespace ComandaApp.Application.UseCases.Tables.TableDetails
{
    public class GetOrderDetailsByTableUseCase : IGetOrderDetailsByTableUseCase
    {
        private readonly ILoggedUser _loggedUser;
        private readonly IGetDetailsOrderService _orderService;

        public GetOrderDetailsByTableUseCase(ILoggedUser loggedUser, IGetDetailsOrderService orderService)
        {
            _loggedUser = loggedUser;
            _orderService = orderService;
        }

        public async Task<OrderDetailsResponse> Execute(int tableNumber)
        {
            var loggedUser = await _loggedUser.Get();
            var result = await _orderService.GetDetailsOrderByTableNumber(loggedUser, tableNumber);

            // A missing order becomes an empty response object, so callers never receive null.
            if (result == null)
            {
                return new OrderDetailsResponse();
            }

            return result;
        }
    }
}
