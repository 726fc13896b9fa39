/*
 * Returns the current cash register for the logged-in user: the user is resolved first and then
 * passed to the cash register service, which builds the response. No permission check happens
 * here.
 */
using ComandaApp.Application.Services.CashRegister;
using ComandaApp.Contracts.Responses.CashRegister;
using ComandaApp.Domain.Security.UserLogged;

namespace ComandaApp.Application.UseCases.CashRegister.Current;

public class GetCurrentCashRegisterUseCase : IGetCurrentCashRegisterUseCase
{
    private readonly ICashRegisterService _cashRegisterService;
    private readonly ILoggedUser _loggedUser;

    public GetCurrentCashRegisterUseCase(
        ICashRegisterService cashRegisterService,
        ILoggedUser loggedUser)
    {
        _cashRegisterService = cashRegisterService;
        _loggedUser = loggedUser;
    }

    public async Task<CurrentCashRegisterResponse> Execute()
    {
        var loggedUser = await _loggedUser.Get();
        return await _cashRegisterService.GetCurrentAsync(loggedUser);
    }
}
