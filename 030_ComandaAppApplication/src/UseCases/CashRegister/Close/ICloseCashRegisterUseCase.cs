/*
 * Declares how the cash register is closed from a request, returning a cash register response.
 */
using ComandaApp.Contracts.Requests.CashRegister;
using ComandaApp.Contracts.Responses.CashRegister;

namespace ComandaApp.Application.UseCases.CashRegister.Close;

public interface ICloseCashRegisterUseCase
{
    Task<CashRegisterResponse> Execute(CloseCashRegisterRequest request);
}
