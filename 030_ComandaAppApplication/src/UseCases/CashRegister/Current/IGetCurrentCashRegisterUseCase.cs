/*
 * Declares a parameterless query for the current cash register state.
 */
using ComandaApp.Contracts.Responses.CashRegister;

namespace ComandaApp.Application.UseCases.CashRegister.Current;

public interface IGetCurrentCashRegisterUseCase
{
    Task<CurrentCashRegisterResponse> Execute();
}
