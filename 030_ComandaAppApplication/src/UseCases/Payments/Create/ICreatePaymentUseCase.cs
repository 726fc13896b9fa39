/*
 * Creates a payment from a request and reports success as a bool.
 */
using ComandaApp.Contracts.Requests.Payments;

namespace ComandaApp.Application.UseCases.Payments.Create;

public interface ICreatePaymentUseCase
{
    Task<bool> Execute(CreatePaymentRequest request);
}
