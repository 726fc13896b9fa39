/*
 * Changes an order's fees or discounts in a fixed order. The request is validated, the user's
 * permission is checked, the order state is loaded and checked as still changeable, and the amount
 * is computed from the chosen option and field and then checked. Only then is it saved. Each
 * failing step throws, so nothing is saved unless every step passes.
 */
using ComandaApp.Application.Services.Orders.FeesDiscounts;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Security.Permission;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management.FeesDiscounts;

public class UpdateOrderFeesDiscountsUseCase : IUpdateOrderFeesDiscountsUseCase
{
    private readonly IOrderFeesDiscountsService _feesDiscountsService;
    private readonly ILoggedUser _loggedUser;
    private readonly IPermissionService _permissionService;

    public UpdateOrderFeesDiscountsUseCase(
        IOrderFeesDiscountsService feesDiscountsService,
        ILoggedUser loggedUser,
        IPermissionService permissionService)
    {
        _feesDiscountsService = feesDiscountsService;
        _loggedUser = loggedUser;
        _permissionService = permissionService;
    }

    public async Task Execute(int orderId, UpdateOrderFeesDiscountsRequest request)
    {
        var validator = new UpdateOrderFeesDiscountsValidator();
        // Throws a validation exception when any rule fails, so an undefined option or field stops
        // the call before any user or database work.
        await validator.ValidateAndThrowAsync(request);

        var user = await _loggedUser.Get();
        if (!await FeesDiscountsPermission.HasAsync(_permissionService, user.Username))
        {
            throw ConsumerException.UserWithoutPermission();
        }

        var state = await _feesDiscountsService.LoadAsync(orderId);

        // A non-null string is the reason the order can't change and becomes the bad-request
        // message.
        var orderBlockReason = state.ValidateOrderCanChange();
        if (orderBlockReason != null)
            throw ConsumerException.BadRequest(orderBlockReason);

        // The state turns the raw request amount into the amount to store, and the next check runs
        // on that computed value, not on the raw input.
        var amount = state.Calculate(request.Option, request.Field, request.Amount);

        var blockReason = state.Validate(request.Option, amount);
        if (blockReason != null)
            throw ConsumerException.BadRequest(blockReason);

        await _feesDiscountsService.SaveAsync(state, request.Option, amount);
    }
}

/// <summary>
/// Checks only that Option and Field are defined enum values; Amount is not checked by this
/// validator.
/// </summary>
public class UpdateOrderFeesDiscountsValidator : AbstractValidator<UpdateOrderFeesDiscountsRequest>
{
    public UpdateOrderFeesDiscountsValidator()
    {
        RuleFor(x => x.Option)
            .IsInEnum()
            .WithMessage(ResourceErrorMessages.FEES_DISCOUNTS_OPTION_INVALID);

        RuleFor(x => x.Field)
            .IsInEnum()
            .WithMessage(ResourceErrorMessages.FEES_DISCOUNTS_FIELD_INVALID);
    }
}
