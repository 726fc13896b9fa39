/*
 * Deletes a payment identified by payment id and order id, returning success as a bool.
 */
using ComandaApp.Contracts.Requests.Payments;
using ComandaApp.Contracts.Responses.Payments;

namespace ComandaApp.Application.UseCases.Payments.Delete;

public interface IDeletePaymentUseCase
{
    Task<bool> Execute(int paymentId, int orderId);
}
