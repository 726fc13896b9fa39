/*
 * Closes the cash register for the logged-in user after checking that the user holds either of the
 * two open/close permissions. Permissions are loaded by the logged user's username. The informed
 * final balance and the admin credentials from the request are then handed, together with the
 * logged user, to the cash register service, which produces the response.
 */
using ComandaApp.Application.Services.CashRegister;
using ComandaApp.Contracts.Requests.CashRegister;
using ComandaApp.Contracts.Responses.CashRegister;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Security.Permission;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.CashRegister.Close;

public class CloseCashRegisterUseCase : ICloseCashRegisterUseCase
{
    private readonly ICashRegisterService _cashRegisterService;
    private readonly ILoggedUser _loggedUser;
    private readonly IPermissionService _permissionService;

    public CloseCashRegisterUseCase(
        ICashRegisterService cashRegisterService,
        ILoggedUser loggedUser,
        IPermissionService permissionService)
    {
        _cashRegisterService = cashRegisterService;
        _loggedUser = loggedUser;
        _permissionService = permissionService;
    }

    public async Task<CashRegisterResponse> Execute(CloseCashRegisterRequest request)
    {
        var loggedUser = await _loggedUser.Get();

        var permissions = await _permissionService.GetUserPermissions(loggedUser.Username);

        // Either permission is enough, and this use case does not tell them apart.
        var hasPermission = permissions.Contains(Permissions.AbrirFecharCaixa)
            || permissions.Contains(Permissions.AbrirFecharCaixaRestrito);

        if (!hasPermission)
            throw ConsumerException.UserWithoutPermission();

        return await _cashRegisterService.CloseAsync(
            request.InformedFinalBalance,
            request.AdminUsername,
            request.AdminPassword,
            loggedUser);
    }
}
