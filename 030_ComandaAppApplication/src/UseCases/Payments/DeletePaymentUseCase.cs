/*
 * Deletes a payment from an order for the logged user after checking that both ids are positive,
 * and returns the payment service's result.
 */
using ComandaApp.Application.UseCases.Payments.Interfaces;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Domain.Services.Payments.Interfaces;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Payments;

public class DeletePaymentUseCase : IDeletePaymentUseCase
{
    private readonly IPaymentService _paymentService;
    private readonly ILoggedUser _loggedUser;

    public DeletePaymentUseCase(IPaymentService paymentService, ILoggedUser loggedUser)
    {
        _paymentService = paymentService;
        _loggedUser = loggedUser;
    }
    public async Task<bool> DeletePayment(int paymentId, int orderId)
    {
        // These checks throw a plain ArgumentException rather than the ConsumerException the other
        // use cases throw, so callers see a different exception type for bad ids here.
        if (paymentId <= 0)
            throw new ArgumentException(ResourceErrorMessages.PAYMENT_ID_REQUIRED);
        if (orderId <= 0)
            throw new ArgumentException(ResourceErrorMessages.ORDER_ID_REQUIRED);

        var user = await _loggedUser.Get();
        // The user is passed along with both ids, and this class itself does not relate the
        // payment to the order.
        return await _paymentService.DeletePayment(paymentId, orderId, user);
    }
}
