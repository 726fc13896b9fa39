/*
 * Returns the details of the order on a given table for the logged user, mapped to a response. The
 * table number is passed to the service without a range check.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Tables.Interfaces;
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Domain.Services.Orders.Interfaces;

namespace ComandaApp.Application.UseCases.Tables;

public class GetOrderDetailsByTableUseCase : IGetOrderDetailsByTableUseCase
{
    private readonly ILoggedUser _loggedUser;
    private readonly IGetDetailsOrderService _orderService;

    public GetOrderDetailsByTableUseCase(ILoggedUser loggedUser, IGetDetailsOrderService orderService)
    {
        _loggedUser = loggedUser;
        _orderService = orderService;
    }

    public async Task<OrderDetailsResponse> GetDetailsByTable(int tableNumber)
    {
        var user = await _loggedUser.Get();

        var order = await _orderService.GetDetailsOrderByTableNumber(user, tableNumber);

        // When the service finds no order, an empty OrderDetailsResponse is returned instead of an
        // error, so callers must read a default response as no order on that table.
        if (order is null)
            return new OrderDetailsResponse();

        return order.ToResponse();
    }
}
