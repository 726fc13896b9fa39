/*
 * Opens a cash register for the logged-in user. The request is validated first, so a negative
 * initial balance fails before the user or the permissions are loaded. The user must then hold
 * either open/close permission, and only after that are the initial balance, the observation and
 * the user passed to the cash register service.
 */
using ComandaApp.Application.Services.CashRegister;
using ComandaApp.Contracts.Requests.CashRegister;
using ComandaApp.Contracts.Responses.CashRegister;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Security.Permission;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Exception;
using FluentValidation;
using ConsumerException = ComandaApp.Exception.ConsumerException;

namespace ComandaApp.Application.UseCases.CashRegister.Open;

public class OpenCashRegisterUseCase : IOpenCashRegisterUseCase
{
    private readonly ICashRegisterService _cashRegisterService;
    private readonly ILoggedUser _loggedUser;
    private readonly IPermissionService _permissionService;

    public OpenCashRegisterUseCase(
        ICashRegisterService cashRegisterService,
        ILoggedUser loggedUser,
        IPermissionService permissionService)
    {
        _cashRegisterService = cashRegisterService;
        _loggedUser = loggedUser;
        _permissionService = permissionService;
    }

    public async Task<CashRegisterResponse> Execute(OpenCashRegisterRequest request)
    {
        // Running validation first means invalid input never reaches the user or permission
        // lookups.
        await ValidateAsync(request);

        var loggedUser = await _loggedUser.Get();
        var permissions = await _permissionService.GetUserPermissions(loggedUser.Username);

        var hasPermission = permissions.Contains(Permissions.AbrirFecharCaixa)
            || permissions.Contains(Permissions.AbrirFecharCaixaRestrito);

        if (!hasPermission)
            throw ConsumerException.UserWithoutPermission();

        return await _cashRegisterService.OpenAsync(
            request.InitialBalance,
            request.Observation,
            loggedUser);
    }

    /// <summary>
    /// A new validator is built on each call, and ValidateAndThrowAsync throws FluentValidation's
    /// ValidationException when a rule fails.
    /// </summary>
    private static async Task ValidateAsync(OpenCashRegisterRequest request)
    {
        var validator = new OpenCashRegisterValidator();
        await validator.ValidateAndThrowAsync(request);
    }
}

public class OpenCashRegisterValidator : AbstractValidator<OpenCashRegisterRequest>
{
    public OpenCashRegisterValidator()
    {
        // Zero is allowed: an initial balance of 0 passes, while -0.01 fails with the
        // negative-balance message.
        RuleFor(x => x.InitialBalance)
            .GreaterThanOrEqualTo(0)
            .WithMessage(ResourceErrorMessages.INITIAL_BALANCE_CANNOT_BE_NEGATIVE);
    }
}
