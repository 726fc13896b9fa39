/*
 * Fetches the payments of one order and maps them to an OrderPaymentResponse, rejecting zero or
 * negative order ids with a bad-request error.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Payments.Interfaces;
using ComandaApp.Contracts.Responses.Payments;
using ComandaApp.Domain.Services.Payments.Interfaces;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Payments;

public class GetOrderPaymentsUseCase : IGetOrderPaymentsUseCase
{
    private readonly IPaymentService _paymentService;

    public GetOrderPaymentsUseCase(IPaymentService paymentService)
    {
        _paymentService = paymentService;
    }

    public async Task<OrderPaymentResponse> GetOrderPayments(int orderId)
    {
        if (orderId <= 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);

        // No logged user is resolved in this use case; the service receives only the order id.
        var payments = await _paymentService.GetOrderPayments(orderId);

        return payments.ToResponse();
    }
}
