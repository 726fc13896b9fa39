/*
 * Rejects order ids below one with a bad-request error, then returns that order's payments from
 * the payment service.
 */
using ComandaApp.Application.Services.Payments;
using ComandaApp.Contracts.Responses.Payments;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Payments.OrderPayments;

public class GetOrderPaymentsUseCase : IGetOrderPaymentsUseCase
{
    private readonly IPaymentService _paymentService;

    public GetOrderPaymentsUseCase(IPaymentService paymentService)
    {
        _paymentService = paymentService;
    }

    public async Task<OrderPaymentResponse> Execute(int orderId)
    {
        // Zero is also rejected, so the service only ever receives ids of one or more.
        if (orderId <= 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);

        return await _paymentService.GetOrderPayments(orderId);
    }
}
