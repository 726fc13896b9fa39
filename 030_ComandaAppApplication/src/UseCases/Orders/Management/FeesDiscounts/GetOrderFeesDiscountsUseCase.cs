/*
 * Loads an order's fees-and-discounts state and maps it to a response, together with a flag
 * telling whether the logged-in user may apply changes. Reading is open to any user; the
 * permission check only decides the flag.
 */
using ComandaApp.Application.Mapper.Responses;
using ComandaApp.Application.Services.Orders.FeesDiscounts;
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Domain.Security.Permission;
using ComandaApp.Domain.Security.UserLogged;

namespace ComandaApp.Application.UseCases.Orders.Management.FeesDiscounts;

public class GetOrderFeesDiscountsUseCase : IGetOrderFeesDiscountsUseCase
{
    private readonly IOrderFeesDiscountsService _feesDiscountsService;
    private readonly ILoggedUser _loggedUser;
    private readonly IPermissionService _permissionService;

    public GetOrderFeesDiscountsUseCase(
        IOrderFeesDiscountsService feesDiscountsService,
        ILoggedUser loggedUser,
        IPermissionService permissionService)
    {
        _feesDiscountsService = feesDiscountsService;
        _loggedUser = loggedUser;
        _permissionService = permissionService;
    }

    public async Task<OrderFeesDiscountsResponse> Execute(int orderId)
    {
        var user = await _loggedUser.Get();
        // A missing permission does not block the read; it only sets the flag handed to the
        // mapper.
        var canApply = await FeesDiscountsPermission.HasAsync(_permissionService, user.Username);

        // The update flow uses this same loader, so reads and updates start from one shape of
        // state.
        var state = await _feesDiscountsService.LoadAsync(orderId);

        return OrderFeesDiscountsMapper.ToResponse(state, canApply);
    }
}
