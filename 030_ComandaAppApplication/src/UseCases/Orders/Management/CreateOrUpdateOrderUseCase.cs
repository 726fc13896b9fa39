/*
 * Creates an order for a table. The requested table number is first checked against the configured
 * table count. The request then runs through CreateOrUpdateOrderValidator. Finally it is mapped to
 * a DTO stamped with the caller's IP and handed, with the logged user, to the order service, whose
 * bool result is returned.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Orders.Management.Interfaces;
using ComandaApp.Application.UseCases.Orders.Management.Validators;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Domain.Services.Orders.Interfaces;
using ComandaApp.Domain.Services.Tables.Interfaces;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management;

public class CreateOrUpdateOrderUseCase : ICreateOrUpdateOrderUseCase
{
    private readonly ILoggedUser _loggedUser;
    private readonly ITableService _tableService;
    private readonly ICreateOrUpdateOrderService _orderService;

    public CreateOrUpdateOrderUseCase(ILoggedUser loggedUser, ITableService tableService, ICreateOrUpdateOrderService orderService)
    {
        _loggedUser = loggedUser;
        _tableService = tableService;
        _orderService = orderService;
    }

    public async Task<bool> CreateOrder(CreateOrUpdateOrderRequest request, string clientIP)
    {
        var (maxTable, _) = await _tableService.GetConfig();
        // Only the first value from GetConfig, the highest table number, is used here. With a
        // maximum of 20, table 21 is rejected and table 20 passes, before any field validation
        // runs.
        if (request.NumberTable > maxTable && request.NumberTable != maxTable)
            throw ConsumerException.BadRequest(ResourceErrorMessages.INVALID_TABLE_NUMBER);

        await ValidateAsync(request);

        var loggedUser = await _loggedUser.Get();
        var dto = request.ToDto();
        // MachineId is assigned after mapping, so the client IP replaces whatever value the mapper
        // left there.
        dto.MachineId = clientIP;

        return await _orderService.CreateOrderAsync(loggedUser, dto);
    }

    private static async Task ValidateAsync(CreateOrUpdateOrderRequest request)
    {
        var validator = new CreateOrUpdateOrderValidator();
        await validator.ValidateAndThrowAsync(request);
    }
}
