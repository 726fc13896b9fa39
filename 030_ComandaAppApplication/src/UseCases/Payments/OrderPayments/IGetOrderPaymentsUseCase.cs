/*
 * Fetches the payments of an order by its id.
 */
using ComandaApp.Contracts.Responses.Payments;

namespace ComandaApp.Application.UseCases.Payments.OrderPayments;

public interface IGetOrderPaymentsUseCase
{
    Task<OrderPaymentResponse> Execute(int orderId);
}
