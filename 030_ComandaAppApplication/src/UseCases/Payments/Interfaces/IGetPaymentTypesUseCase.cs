/*
 * Contract returning payment types. It needs an order id as input.
 */
using ComandaApp.Contracts.Responses.Payments;

namespace ComandaApp.Application.UseCases.Payments.Interfaces
{
    public interface IGetPaymentTypesUseCase
    {
        Task<PaymentTypesResponse> PaymentTypes(int orderId);
    }
}
