/*
 * Lists cash register movements for the logged-in user by resolving that user and handing it to
 * the cash register service. Unlike opening and closing, this use case checks no permission before
 * the call.
 */
using ComandaApp.Application.Services.CashRegister;
using ComandaApp.Contracts.Responses.CashRegister;
using ComandaApp.Domain.Security.UserLogged;

namespace ComandaApp.Application.UseCases.CashRegister.Movements;

public class GetCashRegisterMovementsUseCase : IGetCashRegisterMovementsUseCase
{
    private readonly ICashRegisterService _cashRegisterService;
    private readonly ILoggedUser _loggedUser;

    public GetCashRegisterMovementsUseCase(
        ICashRegisterService cashRegisterService,
        ILoggedUser loggedUser)
    {
        _cashRegisterService = cashRegisterService;
        _loggedUser = loggedUser;
    }

    public async Task<List<CashRegisterMovementResponse>> Execute()
    {
        var loggedUser = await _loggedUser.Get();
        return await _cashRegisterService.GetMovementsAsync(loggedUser);
    }
}
