/*
 * Returns the payment types and takes an order id, unlike the parameterless service method.
 */
using ComandaApp.Contracts.Responses.Payments;

namespace ComandaApp.Application.UseCases.Payments.Types;

public interface IGetPaymentTypesUseCase
{
    Task<PaymentTypesResponse> Execute(int orderId);
}
