/*
 * Contract that creates payments from a single request and returns a boolean result.
 */
using ComandaApp.Contracts.Requests.Payments;

namespace ComandaApp.Application.UseCases.Payments.Interfaces
{
    public interface ICreatePaymentUseCase
    {
        Task<bool> CreatePayments(CreatePaymentRequest request);
    }
}
