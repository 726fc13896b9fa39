/*
 * Finishes an order. The request is validated with FinishOrderValidator, mapped with ToRequest and
 * passed with the logged user to the order service, whose LoyaltyOrderResult is returned as is.
 * Validation runs first, so an invalid request throws a FluentValidation ValidationException
 * before the user is loaded or the service is called.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Orders.Management.Interfaces;
using ComandaApp.Application.UseCases.Orders.Management.Validators;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Models.Auxiliary;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Domain.Services.Orders.Interfaces;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management;

public class FinishOrderUseCase : IFinishOrderUseCase
{
    private readonly ILoggedUser _loggedUser;
    private readonly IOrderService _orderService;

    public FinishOrderUseCase(ILoggedUser loggedUser, IOrderService orderService)
    {
        _loggedUser = loggedUser;
        _orderService = orderService;
    }

    public async Task<LoyaltyOrderResult> FinishOrder(FinishOrderRequest request)
    {
        await ValidateAsync(request);

        var loggedUser = await _loggedUser.Get();
        var dto = request.ToRequest();

        return await _orderService.FinishOrder(dto, loggedUser);
    }

    private static async Task ValidateAsync(FinishOrderRequest request)
    {
        // A new validator is built on every call, so no state is carried between requests.
        var validator = new FinishOrderValidator();
        await validator.ValidateAndThrowAsync(request);
    }
}
