/*
 * Declares how the cash register is opened from a request, returning a cash register response.
 */
using ComandaApp.Contracts.Requests.CashRegister;
using ComandaApp.Contracts.Responses.CashRegister;

namespace ComandaApp.Application.UseCases.CashRegister.Open;

public interface IOpenCashRegisterUseCase
{
    Task<CashRegisterResponse> Execute(OpenCashRegisterRequest request);
}
