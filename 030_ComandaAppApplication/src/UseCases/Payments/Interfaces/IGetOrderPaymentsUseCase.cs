/*
 * Contract returning the payment information for one order, found by order id.
 */
using ComandaApp.Contracts.Responses.Payments;

namespace ComandaApp.Application.UseCases.Payments.Interfaces
{
    public interface IGetOrderPaymentsUseCase
    {
        Task<OrderPaymentResponse> GetOrderPayments(int orderId);
    }
}
