/*
 * Declares a parameterless query that returns the cash register movements as a list.
 */
using ComandaApp.Contracts.Responses.CashRegister;

namespace ComandaApp.Application.UseCases.CashRegister.Movements;

public interface IGetCashRegisterMovementsUseCase
{
    Task<List<CashRegisterMovementResponse>> Execute();
}
